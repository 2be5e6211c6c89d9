/*
 * Plain data for one histogram entry by date: a span and duration, int counts N40 to N120, Bebouwd
 * and Onbebouwd counts, a tooltip and a Gemeenten list. Only Zichtbaar raises PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ValneMex
{
    public class HistogramDatumGebeurtenis : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime DatumBegin { get; set; }

        public DateTime DatumEind { get; set; }

        public int Duur { get; set; }

        public string DuurString { get; set; }

        public List<string> Gemeenten { get; set; }

        public int GemeentenAantal { get; set; }

        public int N40 { get; set; }

        public int N60 { get; set; }

        public int N80 { get; set; }

        public int N100 { get; set; }

        public int N120 { get; set; }

        public string ToolTip { get; set; }

        public int Bebouwd { get; set; }

        public int Onbebouwd { get; set; }

        private bool _zichtbaar;

        public bool Zichtbaar
        {
            get
            {
                return _zichtbaar;
            }
            set
            {
                _zichtbaar = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Zichtbaar"));
            }
        }

        /// <summary>
        /// ToolTip and Gemeenten start as an empty string and an empty list rather than null.
        /// GemeentenAantal is a separate number that this class does not keep equal to
        /// Gemeenten.Count.
        /// </summary>
        public HistogramDatumGebeurtenis()
        {
            ToolTip = string.Empty;
            Gemeenten = new List<string>();
        }
    }
}

// Stand-in for NGif: encodes each frame with WPF's GifBitmapEncoder and splices the frames into one GIF89a file
// with a NETSCAPE2.0 loop extension and a delay per frame. Not the real library.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Media.Imaging;

namespace NGif
{
    public class AnimatedGifEncoder
    {
        private string Bestand;
        private int Vertraging;
        private int Herhaling = -1;
        private readonly List<byte[]> Frames = new List<byte[]>();

        public void Start(string file)
        {
            Bestand = file;
        }

        /// <summary>
        /// In milliseconden; een GIF telt in honderdsten van een seconde.
        /// </summary>
        public void SetDelay(int ms)
        {
            Vertraging = (ms + 5) / 10;
        }

        /// <summary>
        /// 0 herhaalt eindeloos; een negatief getal laat de lus weg.
        /// </summary>
        public void SetRepeat(int iter)
        {
            Herhaling = iter;
        }

        public void AddFrame(System.Drawing.Image im)
        {
            MemoryStream Png = new MemoryStream();
            im.Save(Png, System.Drawing.Imaging.ImageFormat.Png);
            Png.Position = 0;
            GifBitmapEncoder Encoder = new GifBitmapEncoder();
            Encoder.Frames.Add(BitmapFrame.Create(Png, BitmapCreateOptions.None, BitmapCacheOption.OnLoad));
            MemoryStream Gif = new MemoryStream();
            Encoder.Save(Gif);
            Frames.Add(Gif.ToArray());
        }

        /// <summary>
        /// Het logische scherm komt van het eerste frame. Elk frame krijgt zijn kleurentabel als lokale tabel,
        /// met een eigen graphic control extension ervoor; de extensies van de losse frames vallen weg.
        /// </summary>
        public void Finish()
        {
            using (BinaryWriter Uit = new BinaryWriter(File.Create(Bestand)))
            {
                Uit.Write(Encoding.ASCII.GetBytes("GIF89a"));
                byte[] Eerste = Frames[0];
                Uit.Write(Eerste, 6, 4);
                Uit.Write(new byte[] { 0x70, 0, 0 });
                if (Herhaling >= 0)
                {
                    Uit.Write(new byte[] { 0x21, 0xFF, 0x0B });
                    Uit.Write(Encoding.ASCII.GetBytes("NETSCAPE2.0"));
                    Uit.Write(new byte[] { 3, 1 });
                    Uit.Write((ushort)Herhaling);
                    Uit.Write((byte)0);
                }
                foreach (byte[] Frame in Frames)
                {
                    int Globaal = (Frame[10] & 0x80) != 0 ? 3 << ((Frame[10] & 7) + 1) : 0;
                    int Beeld = 13 + Globaal;
                    // Extensies overslaan tot aan de image descriptor.
                    while (Frame[Beeld] == 0x21)
                    {
                        Beeld += 2;
                        while (Frame[Beeld] != 0)
                        {
                            Beeld += Frame[Beeld] + 1;
                        }
                        Beeld++;
                    }
                    byte Vlag = Frame[Beeld + 9];
                    int Lokaal = (Vlag & 0x80) != 0 ? 3 << ((Vlag & 7) + 1) : 0;
                    // Beeldgegevens: LZW-codegrootte en sub-blokken tot het lege blok.
                    int Einde = Beeld + 10 + Lokaal + 1;
                    while (Frame[Einde] != 0)
                    {
                        Einde += Frame[Einde] + 1;
                    }
                    Einde++;

                    Uit.Write(new byte[] { 0x21, 0xF9, 4, 0x04 });
                    Uit.Write((ushort)Vertraging);
                    Uit.Write(new byte[] { 0, 0 });
                    Uit.Write(Frame, Beeld, 9);
                    if (Lokaal == 0 && Globaal > 0)
                    {
                        Uit.Write((byte)(0x80 | (Vlag & 0x60) | (Frame[10] & 7)));
                        Uit.Write(Frame, 13, Globaal);
                    }
                    else
                    {
                        Uit.Write(Vlag);
                    }
                    Uit.Write(Frame, Beeld + 10, Einde - Beeld - 10);
                }
                Uit.Write((byte)0x3B);
            }
        }
    }
}

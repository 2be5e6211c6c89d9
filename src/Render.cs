namespace ValneMex
{
    /// <summary>
    /// Export choices as the selection window hands them over: RenderType is the index in
    /// ExportTypen and RenderAnalyse the index in ExportIndelingen of GemeentenSelecteren.
    /// </summary>
    public static class Render
    {
        public enum RenderType
        {
            Analyse = 0
        }

        public enum RenderAnalyse
        {
            AlleRasters = 0,
            GemeentenKernen = 1,
            Kernen = 2
        }
    }
}

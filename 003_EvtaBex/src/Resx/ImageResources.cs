// Image names read by the guide pages (Android drawable names).
namespace EvtaBex.Resx
{
    public static class ImageResources
    {
        public const string qx_mj5_guide_line_detai_connect = "qx_mj5_guide_line_detai_connect";
    }
}

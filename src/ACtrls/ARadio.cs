using System;
using GapiDrawNet;

namespace ACtrls
{
    /// <summary>
    /// A checkbox with radio semantics: a tap only sets it. The caller keeps a pair exclusive
    /// through CheckedChanged.
    /// </summary>
    public class ARadio : AChkBox
    {
        static GapiRgbaSurface ImgRadio, ImgRadio_p, ImgNRadio, ImgNRadio_p;

        public ARadio()
        {
            if (ImgRadio == null)
            {
                ImgRadio = ASkin.PNGFromFile(@"common\radio");
                ImgRadio_p = ASkin.PNGFromFile(@"common\radio_p");
                ImgNRadio = ASkin.PNGFromFile(@"common\nradio");
                ImgNRadio_p = ASkin.PNGFromFile(@"common\nradio_p");
            }
        }

        protected override void Tap()
        {
            Checked = true;
        }

        protected override GapiRgbaSurface StateImage()
        {
            GapiRgbaSurface img = IsChecked ? (Pressed ? ImgRadio_p : ImgRadio) : (Pressed ? ImgNRadio_p : ImgNRadio);
            return img != null ? img : IsChecked ? ImgRadio : ImgNRadio;
        }
    }
}

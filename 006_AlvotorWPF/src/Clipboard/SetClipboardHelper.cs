/*
 * Puts either text or an image on the clipboard through the base class's retrying STA thread. The
 * constructor that is called fixes Op and which field is filled, and Perform switches on Op to
 * make the matching clipboard call. The image constructor re-encodes the source as BMP in memory
 * and keeps a frozen copy, so the worker thread can use it.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Alvotor.WPF.Clipboard
{
    // ----------------------------------------------------------------------------------------------
    public class SetClipboardHelper : ClipboardHelperBase
    {
        #region Private fields
        // ------------------------------------------------------------------------------------------
        private readonly TextDataFormat _format;
        private readonly string _text;
        private readonly BitmapSource _image;
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Constructor(s)
        // ------------------------------------------------------------------------------------------
        public SetClipboardHelper(string text)
        {
            Op = Operation.Text;
            // This overload defaults to plain text format.
            _format = TextDataFormat.Text;
            _text = text;
        }


        public SetClipboardHelper(string text, TextDataFormat format)
        {
            Op = Operation.Text;
            _format = format;
            _text = text;
        }


        public SetClipboardHelper(BitmapSource image)
        {
            Op = Operation.Image;

            // The source is encoded as BMP into memory and then rewound, so BitmapImage reads it
            // from the first byte.
            var memoryStream = new MemoryStream();
            var encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            encoder.Save(memoryStream);
            memoryStream.Seek(0, SeekOrigin.Begin);
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // OnLoad decodes the whole stream during EndInit, so the image no longer depends on
            // the stream afterwards.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = memoryStream;
            bitmapImage.EndInit();
            // Freezing lets the bitmap be read from the background thread that runs Perform, not
            // only from the thread that created it.
            bitmapImage.Freeze();
            _image = bitmapImage;
        }
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Protected methods
        // ------------------------------------------------------------------------------------------
        protected override void Perform()
        {
            switch (Op)
            {
                case Operation.Text:
                    // An exception thrown here is caught by the base retry loop, which counts it
                    // as a failed attempt.
                    System.Windows.Clipboard.SetText(_text, _format);
                    break;

                case Operation.Image:
                    System.Windows.Clipboard.SetImage(_image);
                    break;
            }
        }
        // ------------------------------------------------------------------------------------------
        #endregion
    }
    // ----------------------------------------------------------------------------------------------
}

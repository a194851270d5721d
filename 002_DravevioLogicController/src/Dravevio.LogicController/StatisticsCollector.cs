/*
 * Reports element, communication-object, web-object and size figures for a download image, which
 * is either handed in through For or built from a context on first use and then kept, and IsValid
 * checks those figures against the limits in Statics.
 */
using Dravevio.LogicController.Download;

namespace Dravevio.LogicController
{
    public class StatisticsCollector
    {
        public static StatisticsCollector For(DownloadImageCreator.Image image)
        {
            return new StatisticsCollector {_image = image};
        }

        private readonly IContext _context;
        private DownloadImageCreator.Image _image;

        private StatisticsCollector()
        {}

        public StatisticsCollector(IContext context)
        {
            _context = context;
        }

        private void CreateImageOnDemand()
        {
            if (_image == null)
            {
                // Built once, on the first property read; later changes to the context are not
                // reflected.
                _image = new DownloadImageCreator(_context, stream => new LittleEndianBinaryWriter(stream, true)).CreateImage();
            }
        }

        public int ElementCount
        {
            get
            {
                CreateImageOnDemand();
                return _image.ElementCount;
            }
        }

        public int UsedComObjectCount
        {
            get
            {
                CreateImageOnDemand();
                return _image.UsedComObjectCount;
            }
        }

        public int UsedWebObjectCount
        {
            get
            {
                CreateImageOnDemand();
                return _image.UsedWebObjectCount;
            }
        }

        public int ImageSize
        {
            get
            {
                CreateImageOnDemand();
                return _image.ImageSize;
            }
        }

        public bool IsValid
        {
            // Web-object usage is not part of this check, and evaluating it may build the image.
            get { return ElementCount <= Statics.SupportedElements && UsedComObjectCount <= Statics.SupportedComObjects && ImageSize <= Statics.MaxDownloadImageSize; }
        }
    }
}

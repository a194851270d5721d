/*
 * Caches element images per element type and data type, so the localized default bitmap is
 * converted only on the first request for each pair. An outer plain Dictionary is keyed by element
 * type and holds one ConcurrentDictionary per type, keyed by data type.
 */
namespace Dravevio.LogicController.Gui.Elements
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Windows.Media;

  using Dravevio.LogicController.Gui.Attributes;
  using Dravevio.LogicController.Gui.ViewModel;

  public class ImageCache
  {
    /// <summary>
    /// Callers that give no data type get the image cached under Any.
    /// </summary>
    public static ImageSource GetImage(Type forThis, Datatype dataType = Datatype.Any)
    {
      return GetImageByDataType(forThis, dataType);
    }

    private static ImageSource GetImageByDataType(Type forThis, Datatype dataType)
    {
      IDictionary<Datatype, ImageSource> imageCacheSubset;

      if (!ImagecacheByDatatype.TryGetValue(forThis, out imageCacheSubset))
      {
        imageCacheSubset = new ConcurrentDictionary<Datatype, ImageSource>();
        // Each element type gets its own inner map the first time it is requested.
        ImagecacheByDatatype.Add(forThis, imageCacheSubset);
      }

      ImageSource image;

      if (!imageCacheSubset.TryGetValue(dataType, out image))
      {
        // The conversion runs only on a cache miss; later calls for the same type and data type
        // return the same ImageSource instance.
        image = BitmapExtension.ToBitmapSource(ElementDescriptorAttribute.LocalizedDefaultImage(forThis, dataType));
        imageCacheSubset.Add(dataType, image);
      }

      return image;
    }

    private static readonly IDictionary<Type, IDictionary<Datatype, ImageSource>> ImagecacheByDatatype = new Dictionary<Type, IDictionary<Datatype, ImageSource>>();
  }
}

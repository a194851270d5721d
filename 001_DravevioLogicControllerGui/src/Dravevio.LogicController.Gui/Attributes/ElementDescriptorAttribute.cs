/*
 * Holds the toolbox description of an element class and builds its default name and image from
 * resources. Names are read through ResourceHandler with the DefaultNameResourceLocation. The
 * image is a static property read by reflection and copied. If the element asks for it and the
 * datatype is not Any, the copy is tinted with a color derived from the datatype's position in the
 * Datatype enum.
 */
using System;
using System.Drawing;
using System.Reflection;

namespace Dravevio.LogicController.Gui.Attributes
{
    /// <summary>
    /// Describes an element class for the toolbox: the resources ("Class.Property") of its default name and its image,
    /// and the datatypes it is offered for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ElementDescriptorAttribute : Attribute
    {
        /// <summary>
        /// The datatypes passed here are not stored by the attribute.
        /// </summary>
        public ElementDescriptorAttribute(params Datatype[] datatypes)
        {
        }

        public string DefaultNameResourceLocation { get; set; }

        /// <summary>
        /// Expected form is "Class.Property": the part before the first dot names the class, found
        /// through ResourceHandler.StackWalker, and the part after it names a static property
        /// holding a Bitmap.
        /// </summary>
        public string ImageResourceLocation { get; set; }

        /// <summary>
        /// The image is tinted with the color of the datatype the element is created for.
        /// </summary>
        public bool ColorizeImageByDatatype { get; set; }

        /// <summary>
        /// Each helper reads the attribute from the given type; For returns null when the type
        /// carries none.
        /// </summary>
        public static string LocalizedDefaultName(Type element)
        {
            return new ResourceHandler(For(element).DefaultNameResourceLocation).LocalizedText;
        }

        public static string NeutralDefaultName(Type element)
        {
            return new ResourceHandler(For(element).DefaultNameResourceLocation).NeutralText;
        }

        public static Bitmap LocalizedDefaultImage(Type element, Datatype dataType)
        {
            var descriptor = For(element);
            var location = descriptor.ImageResourceLocation.Split('.');
            var resource = new ResourceHandler.StackWalker().WalkUp(20, location[0])
                .GetProperty(location[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            // Copies the resource bitmap, so the tinting below changes only the returned image.
            var image = new Bitmap((Bitmap)resource.GetValue(null, null));
            if (descriptor.ColorizeImageByDatatype && dataType != Datatype.Any)
            {
                var tint = ColorOf(dataType);
                for (var x = 0; x < image.Width; x++)
                {
                    for (var y = 0; y < image.Height; y++)
                    {
                        var pixel = image.GetPixel(x, y);
                        // Multiplies each color channel by the tint and keeps alpha. White becomes
                        // the tint, black stays black; for example, R 200 with tint R 255 stays
                        // 200, and G 200 with tint G 0 becomes 0.
                        image.SetPixel(x, y, Color.FromArgb(pixel.A, pixel.R * tint.R / 255, pixel.G * tint.G / 255, pixel.B * tint.B / 255));
                    }
                }
            }
            return image;
        }

        private static ElementDescriptorAttribute For(Type element)
        {
            return (ElementDescriptorAttribute)GetCustomAttribute(element, typeof(ElementDescriptorAttribute));
        }

        /// <summary>
        /// A hue of its own for each datatype.
        /// </summary>
        private static Color ColorOf(Datatype dataType)
        {
            // The hue in degrees is the datatype's index in the enum times 24. Index 5 gives 120.
            var hue = Array.IndexOf(Enum.GetValues(typeof(Datatype)), dataType) * 24;
            Func<int, int> channel = n =>
            {
                // Standard HSV-to-RGB channel formula with full saturation and value. The modulo 6
                // wraps hues past 360, so index 15 gives the same color as index 0.
                var k = (n + hue / 60.0) % 6;
                return (int)(255 * (1 - Math.Max(0, Math.Min(Math.Min(k, 4 - k), 1))));
            };
            // Hue 0: channel(5) has k 5, so min(k, 4-k, 1) is -1 and the channel is 255; channels
            // 3 and 1 have k 3 and 1, giving 0. The result is pure red, and hue 120 gives pure
            // green.
            return Color.FromArgb(channel(5), channel(3), channel(1));
        }
    }
}

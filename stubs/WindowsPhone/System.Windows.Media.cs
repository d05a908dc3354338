// Stand-in for System.Windows.Media, .Imaging and .Animation: pictures are decoded and encoded with ImageSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace System.Windows.Media
{
    public abstract class ImageSource : DependencyObject
    {
    }

    public class Brush : DependencyObject
    {
    }

    public enum Stretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill
    }

    public struct Color
    {
        public byte A, R, G, B;
    }

    public static class Colors
    {
        public static Color Blue
        {
            get { return new Color { A = 255, B = 255 }; }
        }
    }

    public abstract class Transform : DependencyObject
    {
    }

    public sealed class CompositeTransform : Transform
    {
        public double ScaleX { get; set; } = 1;

        public double ScaleY { get; set; } = 1;

        public double TranslateX { get; set; }

        public double TranslateY { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal byte[] Data;

        public int PixelWidth { get; protected set; }

        public int PixelHeight { get; protected set; }

        public virtual void SetSource(Stream streamSource)
        {
            var buffer = new MemoryStream();
            streamSource.CopyTo(buffer);
            IImageInfo info = Image.Identify(buffer.ToArray());
            if (info == null)
            {
                throw new NotSupportedException("The stream is not a picture");
            }
            Data = buffer.ToArray();
            PixelWidth = info.Width;
            PixelHeight = info.Height;
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(BitmapSource source)
        {
            Data = source.Data;
            PixelWidth = source.PixelWidth;
            PixelHeight = source.PixelHeight;
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using (Image<Rgba32> image = Image.Load<Rgba32>(bitmap.Data))
            {
                if (image.Width != targetWidth || image.Height != targetHeight)
                {
                    image.Mutate(i => i.Resize(targetWidth, targetHeight));
                }
                image.SaveAsJpeg(targetStream, new JpegEncoder { Quality = quality });
            }
        }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        internal DependencyObject Target;
        internal PropertyPath TargetProperty;

        public Duration Duration { get; set; }
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }

        public double? To { get; set; }
    }

    [Markup.ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        private DispatcherTimer clock;

        public List<Timeline> Children { get; } = new List<Timeline>();

        public event EventHandler Completed;

        public static void SetTarget(Timeline timeline, DependencyObject value)
        {
            timeline.Target = value;
        }

        public static void SetTargetProperty(Timeline timeline, PropertyPath path)
        {
            timeline.TargetProperty = path;
        }

        // runs for the longest child's duration on the phone's clock, then leaves each target at To
        public void Begin()
        {
            TimeSpan length = TimeSpan.Zero;
            foreach (DoubleAnimation animation in Children)
            {
                // No values between From and To are ever set. Each target holds From until the
                // timer fires and then jumps straight to To, whereas Silverlight changes the
                // property step by step over the duration.
                Animate(animation, animation.From);
                length = animation.Duration.TimeSpan > length ? animation.Duration.TimeSpan : length;
            }
            clock = new DispatcherTimer { Interval = length };
            clock.Tick += (s, e) =>
            {
                clock.Stop();
                foreach (DoubleAnimation animation in Children)
                {
                    Animate(animation, animation.To);
                }
                Completed?.Invoke(this, EventArgs.Empty);
            };
            clock.Start();
        }

        private static void Animate(DoubleAnimation animation, double? value)
        {
            if (value.HasValue)
            {
                PropertyInfo property = animation.Target.GetType().GetProperty(animation.TargetProperty.Path);
                property.SetValue(animation.Target, value.Value);
            }
        }
    }
}

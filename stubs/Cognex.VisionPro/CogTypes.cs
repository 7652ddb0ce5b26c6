// Stand-in for VisionPro's images, records, result codes, attributes and tool file serializer, which are
// not on these machines. It is not VisionPro: only the members that BrileLinAcq, its editor and the host
// example use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Cognex.VisionPro
{
    public interface ICogImage
    {
        /// <summary>The pixels, for display.</summary>
        Bitmap ToBitmap();
    }

    public enum CogImageCopyModeConstants
    {
        CopyPixels
    }

    [Serializable]
    public class CogImage8Grey : ICogImage
    {
        readonly Bitmap bitmap;

        /// <summary>The image holds its own copy of the bitmap's pixels.</summary>
        public CogImage8Grey(Bitmap bitmap)
        {
            this.bitmap = bitmap.Clone(new Rectangle(Point.Empty, bitmap.Size), bitmap.PixelFormat);
        }

        public Bitmap ToBitmap()
        {
            return bitmap;
        }

        public CogImage8Grey Copy()
        {
            return new CogImage8Grey(bitmap);
        }
    }

    [Serializable]
    public class CogImage24PlanarColor : ICogImage
    {
        readonly Bitmap bitmap;

        /// <summary>The image holds its own copy of the bitmap's pixels.</summary>
        public CogImage24PlanarColor(Bitmap bitmap)
        {
            this.bitmap = bitmap.Clone(new Rectangle(Point.Empty, bitmap.Size), bitmap.PixelFormat);
        }

        public Bitmap ToBitmap()
        {
            return bitmap;
        }

        public CogImage24PlanarColor Copy(CogImageCopyModeConstants mode)
        {
            return new CogImage24PlanarColor(bitmap);
        }
    }

    /// <summary>The tool passes its usages as numbers.</summary>
    public enum CogRecordUsageConstants
    {
    }

    public interface ICogRecord
    {
        string RecordKey { get; }
        object Content { get; }
        List<ICogRecord> SubRecords { get; }
    }

    public class CogRecord : ICogRecord
    {
        public CogRecord(string recordKey, Type contentType, CogRecordUsageConstants usage, bool editable, object content, string annotation)
        {
            RecordKey = recordKey;
            Content = content;
        }

        public string RecordKey { get; }
        public object Content { get; }
        public List<ICogRecord> SubRecords { get; } = new List<ICogRecord>();
    }

    /// <summary>A tool reports an error as Accept - 1.</summary>
    public enum CogToolResultConstants
    {
        Error = 0,
        Accept = 1,
        Reject = 2
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CogDefaultToolOutputTerminalAttribute : Attribute
    {
        public CogDefaultToolOutputTerminalAttribute(int index, string name, string displayName)
        {
        }
    }

    [Flags]
    public enum CogSerializationOptionsConstants
    {
        InputImages = 1,
        OutputImages = 2
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class CogSerializationOptionsAttribute : Attribute
    {
        public CogSerializationOptionsAttribute(CogSerializationOptionsConstants options)
        {
        }
    }

    /// <summary>Saves a tool to a file and loads it again, as the host does.</summary>
    public static class CogSerializer
    {
        public static void SaveObjectToFile(object obj, string path)
        {
            using (var stream = File.Create(path))
                new BinaryFormatter().Serialize(stream, obj);
        }

        public static object LoadObjectFromFile(string path)
        {
            using (var stream = File.OpenRead(path))
                return new BinaryFormatter().Deserialize(stream);
        }
    }
}

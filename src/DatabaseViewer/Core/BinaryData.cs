/*
 * Holds a binary value together with the file signature detected for it and an optional decoded
 * image, and describes known file signatures. BinaryData uses its FileSignature for display text
 * and for building a file extension. The Binary and ImageType members of FileSignature are left
 * out of CsvHelper mapping, so records read from or written to CSV carry only Name, Hex and
 * Extensions.
 */
using System.Linq;

namespace DatabaseViewer.Core
{
    public class BinaryData
    {
        private byte[] data;
        private FileSignature signature;
        private System.Windows.Media.Imaging.BitmapImage image;

        public BinaryData()
        {
        }

        public byte[] Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }

        public FileSignature Signature
        {
            get
            {
                return this.signature;
            }
            set
            {
                this.signature = value;
            }
        }

        public System.Windows.Media.Imaging.BitmapImage Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
            }
        }

        /// <summary>
        /// Falls back to a looked-up string when no signature was detected, so an item without a
        /// match still shows text.
        /// </summary>
        public override string ToString()
        {
            if (Signature != null)
            {
                return Signature.Name;
            }
            return StringTable.GetString(-24638114);
        }

        /// <summary>
        /// Unlike ToString, this needs Signature to be set. The result is a looked-up prefix
        /// followed by the lowercased first extension, so Extensions "PNG|APNG" ends in "png".
        /// </summary>
        public string GetFilenameExtension()
        {
            return StringTable.GetString(-24638133) + Signature.FirstExtension.ToLower();
        }
    }

    public class FileSignature
    {
        private string name;
        private string hex;
        private string extensions;
        private byte[] binary;
        private ImageType imageType;

        public FileSignature()
        {
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string Hex
        {
            get
            {
                return this.hex;
            }
            set
            {
                this.hex = value;
            }
        }

        public string Extensions
        {
            get
            {
                return this.extensions;
            }
            set
            {
                this.extensions = value;
            }
        }

        [CsvHelper.Configuration.Attributes.Ignore]
        public byte[] Binary
        {
            get
            {
                return this.binary;
            }
            set
            {
                this.binary = value;
            }
        }

        [CsvHelper.Configuration.Attributes.Ignore]
        public ImageType ImageType
        {
            get
            {
                return this.imageType;
            }
            set
            {
                this.imageType = value;
            }
        }

        /// <summary>
        /// Split always yields at least one element, so First does not throw for a non-null value.
        /// An empty Extensions gives an empty string.
        /// </summary>
        public string FirstExtension
        {
            get
            {
                return Extensions.Split(new char[] { '|' }).First();
            }
        }
    }
}

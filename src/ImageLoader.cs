using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Media.Imaging;
using DatabaseViewer.Core;

/// <summary>
/// Loads the images held in binary columns of a data table
/// </summary>
public sealed class ImageLoader
{
    /// <summary>
    /// Loads the images of all binary data items in a table
    /// </summary>
    /// <param name="table">The table containing the objects</param>
    public static List<BinaryData> LoadImages(DataTable table)
    {
        // Only cells whose signature names an image type are returned; images that fail to decode
        // are left out without raising an error.
        var returnItems = new List<BinaryData>();
        // Get all the BinaryData columns
        var columns = new List<DataColumn>();
        foreach (DataColumn column in table.Columns)
        {
            if (column.DataType == typeof(BinaryData))
            {
                columns.Add(column);
            }
        }

        // Load the images of these columns
        foreach (DataRow row in table.Rows)
        {
            foreach (var column in columns)
            {
                var item = row[column] as BinaryData;
                if (item != null)
                {
                    if (item.Signature != null && item.Signature.ImageType != ImageType.None)
                    {
                        try
                        {
                            item.Image = CreateImage(item.Data, item.Signature.ImageType == ImageType.Svg);

                            returnItems.Add(item);
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        return returnItems;
    }

    /// <summary>
    /// Creates the image
    /// </summary>
    /// <param name="data">The data</param>
    /// <param name="isSvg">Whether the data is an SVG image</param>
    private static BitmapImage CreateImage(byte[] data, bool isSvg)
    {
        float width = 0;

        if (!isSvg)
        {
            using (var stream = new MemoryStream(data))
            using (var systemImage = System.Drawing.Image.FromStream(stream, false, false))
                width = systemImage.PhysicalDimension.Width;
        }

        // Raster images wider than 500 units are passed to the loader with this flag set; SVG data
        // always has a width of 0 here, so it is never flagged.
        var isThumbnail = width > 500;

        return AppUtilities.LoadImage(data, isSvg, isThumbnail);
    }
}

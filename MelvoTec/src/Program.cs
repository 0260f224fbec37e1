/*
 * Writes the input file's bytes to a new file as a 4-byte length followed by a GZip stream of
 * those bytes. With -b64 after the two paths, the input is read as Base64 text and decoded first.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

namespace MelvoTec
{
    /// <summary>
    /// Program.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Entry point.
        /// </summary>
        /// <param name="args">fileFrom fileTo [-b64]</param>
        private static void Main(string[] args)
        {
            // With fewer than two arguments only usage is printed and no file is touched.
            if (args.Length < 2)
            {
                Console.WriteLine("Expected arguments: fileFrom fileTo [-b64]");
            }
            else
            {
                bool base64Input = false;
                string fileFrom, fileTo;
                byte[] data;
                Stream outputStream;
                BinaryWriter writer;
                GZipOutputStream gzipStream;

                // Only arguments after the two paths are checked, so other extra arguments are
                // ignored.
                for (int i = 2; i < args.Length; i++)
                {
                    if (args[i].Equals("-b64"))
                    {
                        base64Input = true;
                    }
                }

                fileFrom = args[0];
                fileTo = args[1];

                if (base64Input)
                {
                    // The whole text is decoded; line breaks between wrapped lines are skipped.
                    string text = File.ReadAllText(fileFrom);
                    // Bad Base64 throws here, before the output file exists.
                    data = Convert.FromBase64String(text);
                }
                else
                {
                    data = File.ReadAllBytes(fileFrom);
                }

                outputStream = new FileStream(fileTo, FileMode.Create, FileAccess.Write);
                writer = new BinaryWriter(outputStream);
                // A 1000-byte input gives the little-endian prefix E8 03 00 00.
                writer.Write(data.Length);

                // Compressed bytes follow the prefix, so the GZip header starts at offset 4.
                gzipStream = new GZipOutputStream(outputStream);
                gzipStream.SetLevel(5);
                gzipStream.Write(data, 0, data.Length);
                // Closing writes the end of the GZip stream.
                gzipStream.Close();
            }
        }
    }
}

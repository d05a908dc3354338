/*
 * Reads and writes app data in the application's isolated storage: bookmark lists as XML, stream
 * text, JPEG re-encodes of images, and settings as XML string lists. Each method opens the store
 * itself, so the calls are independent and need no particular order. Several methods report
 * failures with a message box or swallow them instead of throwing, so callers may get an empty
 * list or -1 rather than an exception.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Resources;

namespace WebPictureViewer
{
    public class SerializeOrDeSerializeMyFileData
    {
        public static void SerializeMyData(string fileName, List<BookMarks> BookMarkDetails)
        {

            // Save the bookmarks to isolated storage
            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();

            try
            {
                // FileMode.Create truncates an existing file, so the new XML fully replaces the
                // previous list; only IsolatedStorageException is caught here.
                using (IsolatedStorageFileStream FileStream = isf.OpenFile(fileName, FileMode.Create))
                {
                    XmlSerializer xmlSe = new XmlSerializer(typeof(List<BookMarks>));
                    xmlSe.Serialize(FileStream, BookMarkDetails);
                }
            }
            catch (IsolatedStorageException)
            {
                MessageBox.Show("Storage write failure...");
            }

        }

        /// <summary>
        /// Returns a new empty list when the file is missing or a storage read fails, so callers
        /// always get a list object in those cases.
        /// </summary>
        public static List<BookMarks> DeSerializeMyData(string fileName)
        {
             List<BookMarks> bkMark = new List<BookMarks>();
             IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
            // does file exist?
            if (isf.FileExists(fileName))
            {
                try
                {
               // Create stream that reads file
                    using (IsolatedStorageFileStream FileStream = isf.OpenFile(fileName, FileMode.Open))
                    {
                        XmlSerializer xmlSe = new XmlSerializer(typeof(List<BookMarks>));
                        bkMark = (List<BookMarks>)xmlSe.Deserialize(FileStream);
                    }
                }
                catch (IsolatedStorageException)
                {
                    MessageBox.Show("Storage read failure...");
                }
            }
            else
            {
               // if file not found, and not one of the bookmark files, inform user
                if (fileName != "MyBookMarks.txt" && fileName !="MyRSSBookMarks.txt")
                {
                   MessageBox.Show("File not found!");

                }
            }
            return bkMark;
        }

        /// <summary>
        /// Reads the whole stream to the end as text and writes that text to the file, replacing
        /// any existing file; any failure shows a message and is swallowed.
        /// </summary>
        public static void WriteRawData(Stream  photoData, string filename)
        {
            try
            {
                IsolatedStorageFile isFileStore = IsolatedStorageFile.GetUserStoreForApplication();
                using (IsolatedStorageFileStream Fs = isFileStore.OpenFile(filename, System.IO.FileMode.Create))
                {
                    long datalen = photoData.Length;
                    StreamReader sr = new StreamReader(photoData);
                    string webdata = sr.ReadToEnd();
                    using (StreamWriter sw = new StreamWriter(Fs))
                    {
                        sw.Write(webdata);
                    }

                }

            }
            catch
            {
                MessageBox.Show("filewrite error");

            }
        }

        /// <summary>
        /// Decodes the stream into a bitmap and re-encodes it as a JPEG at its full pixel size with
        /// quality 85, replacing any file of that name; exceptions are not caught here.
        /// </summary>
        public  static void SaveAsJPEG(Stream  photoData,string filename)
        {
            var name = filename;
            using (var savefile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (savefile.FileExists(name)) savefile.DeleteFile(name);
                using (var myFileStream = savefile.CreateFile(name))
                {
                    BitmapImage bi3 = new BitmapImage();
                    bi3.SetSource(photoData);
                    WriteableBitmap wb = new WriteableBitmap(bi3);
                    wb.SaveJpeg(myFileStream, wb.PixelWidth, wb.PixelHeight, 0, 85);
                    myFileStream.Close();
                }
            }
        }
  

        /// <summary>
        /// Returns 0 when the file existed and was deleted, and -1 both when it was absent and when
        /// deletion failed, so callers cannot tell those two cases apart.
        /// </summary>
        public static int DeleteFile(string fileName)
        {
                IsolatedStorageFile IsoFile = IsolatedStorageFile.GetUserStoreForApplication();
                if (IsoFile.FileExists(fileName))
                {
                    try
                    {
                        IsoFile.DeleteFile(fileName);
                        return 0;
                    }
                    catch (IsolatedStorageException)
                    {
                        MessageBox.Show("File delete error");
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
                 
        }

       

        public  static void SaveTrialSettings(string FileName,List<string> tileSettings)
        {
           // Save the settings data

            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
            string filename = FileName;
            try
            {
                // The old file is deleted first because OpenOrCreate does not truncate: a shorter
                // XML written over a longer one would leave the old trailing bytes after it.
                // Errors in both steps are ignored.
                if (isf.FileExists(filename))
                {
                    isf.DeleteFile(filename);
                }
            }
            catch { }
            try
            {
                using (IsolatedStorageFileStream FileStream = isf.OpenFile(filename, FileMode.OpenOrCreate))
                {
                    XmlSerializer xmlSe = new XmlSerializer(typeof(List<string>));
                    xmlSe.Serialize(FileStream, tileSettings);
                }
            }
            catch { }
        }


        /// <summary>
        /// Writes a one-item list holding about:blank to a fixed file name using OpenOrCreate;
        /// exceptions propagate to the caller.
        /// </summary>
        public static void SaveLiveTileSettingsToFile()
        {
            List<string> tileSettings = new List<string>();
            string str = "about:blank";
            tileSettings.Add(str);
            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
            string filename = "TileImageSettings.txt";
            using (IsolatedStorageFileStream FileStream = isf.OpenFile(filename, FileMode.OpenOrCreate))
            {
                XmlSerializer xmlSe = new XmlSerializer(typeof(List<string>));
                xmlSe.Serialize(FileStream, tileSettings);
            }
        }
    }
    }

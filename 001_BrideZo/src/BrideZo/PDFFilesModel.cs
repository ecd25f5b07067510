/*
 * Holds a fixed list of ten sample entries, built on construction; each entry has only a display
 * name and a string id.
 */
using System.Collections.Generic;

namespace BrideZo
{
    public class PDFFile
    {
        public string name { get; set; }
        public string id { get; set; }
    }
    public class PDFFilesModel
    {
        public List<PDFFile> files { get; set; }
        public PDFFilesModel() { loadFiles(); }

        private void loadFiles() 
        { 
            files= new List<PDFFile>();
            for(int i= 0; i<10; i++)
            {
                // The ids run "0" to "9", matching the number at the end of each name.
                PDFFile file = new PDFFile { name= string.Format("Robin {0}", i), id = i.ToString() };
                files.Add(file);
            }
        }
    }
}

/*
 * Holds one conversion request: the input file paths, an output folder and a PDFConverter format.
 */
namespace BrideZo
{
    using System.Collections.Generic;

    public class ConvertCommandModel
    {
		public ConvertCommandModel()
		{}
		
        public List<string> files { get; set; }

        public string outputFolder { get; set; }

        public PDFConverter.FORMAT_ENUM format { get; set; }
    }
}

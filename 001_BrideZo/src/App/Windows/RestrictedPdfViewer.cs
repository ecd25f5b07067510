/*
 * A PDF viewer control that reports Save As as unavailable and blocks printing unless a flag is
 * set. The flag starts false. The print command built in the constructor can never execute, and
 * its action only shows a message. The overridden Print checks the flag, then collects every page
 * number and passes them to the base Print.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.PdfViewer;

namespace App.Windows
{
    public class RestrictedPdfViewer : PdfViewerControl
    {
        bool printAllowed;
        DevExpress.Mvvm.DelegateCommand printCommand;

        public RestrictedPdfViewer()
        {
            this.SetPrintAllowed(false);
            Action Handle = this.ShowNotApplicable;
            this.SetPrintCommand(DelegateCommandFactory.Create(Handle, new Func<bool>(this.CanExecutePrintCommand)));
            // The returned value is not used.
            this.GetPrintCommand().CanExecute(false);
        }

        public bool GetPrintAllowed()
        {
            return this.printAllowed;
        }

        public void SetPrintAllowed(bool value)
        {
            this.printAllowed = value;
        }

        public DevExpress.Mvvm.DelegateCommand GetPrintCommand()
        {
            return this.printCommand;
        }

        void SetPrintCommand(DevExpress.Mvvm.DelegateCommand value)
        {
            this.printCommand = value;
        }

        public override void Print()
        {
            if (!this.GetPrintAllowed())
            {
                MessageBox.Show("Not able to print the document.", "Warning", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Builds one-based page numbers, so a three-page document gives [1, 2, 3] and every
            // page is printed.
            List<int> list = new List<int>();
            int num = 1;
            foreach (IPdfPage pdfPage in Document.Pages)
            {
                list.Add(num);
                num++;
            }
            IEnumerable<int> pages = list;
            base.Print(pages);
        }

        /// <summary>
        /// Returns false unconditionally, whatever the printAllowed flag holds.
        /// </summary>
        protected override bool CanSaveAs()
        {
            return false;
        }

        void ShowNotApplicable()
        {
            MessageBox.Show("Not Applicable.");
        }

        bool CanExecutePrintCommand()
        {
            return false;
        }
    }
}

/*
 * Window that adds each text passed to AddMessage as a new item at the end of its message list.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Windows
{
    public sealed partial class MessageLogWindow : Window
    {
        public MessageLogWindow()
        {
            InitializeComponent();
        }

        public void AddMessage(string text)
        {
            MessageList.Items.Add(text);
        }
    }
}

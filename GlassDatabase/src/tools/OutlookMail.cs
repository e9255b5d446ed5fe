using NLog;
using System;
using System.Windows;
using Outlook = Microsoft.Office.Interop.Outlook;


namespace GlassDatabase.tools
{
    public class OutlookMail

    {
        public Logger Log { get; set; }

        public string Address { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }

        public void Send()
        {
            try
            {
                var application = new Outlook.Application();
                Outlook.MailItem mail = (Outlook.MailItem)application.CreateItem(Outlook.OlItemType.olMailItem);
                // Add the address you want to email
                mail.To = Address;

                // Add a subject line
                mail.Subject = Subject;

                // Mail body
                mail.Body = Content;

                // Display Outlook with the contents you have set
                mail.Display(false);
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);

                Log?.Error(ex);
            }
        }
    }
}

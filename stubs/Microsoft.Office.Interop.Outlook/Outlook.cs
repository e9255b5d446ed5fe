// Stand-in for Microsoft.Office.Interop.Outlook (not served here): creating a mail item and
// displaying it. No Outlook runs here, so Display opens nothing.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }

    public interface MailItem
    {
        string To { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        void Display(object Modal);
    }

    public class Application
    {
        public object CreateItem(OlItemType ItemType) => new OutlookMailItem();

        private sealed class OutlookMailItem : MailItem
        {
            public string To { get; set; }
            public string Subject { get; set; }
            public string Body { get; set; }
            public void Display(object Modal) { }
        }
    }
}

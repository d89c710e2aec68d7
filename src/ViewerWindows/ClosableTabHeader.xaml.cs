/*
 * A tab header whose small image acts as a button. Releasing the mouse over it invokes every
 * registered handler with the tab it belongs to, and the image switches between two icons on
 * hover. Handlers are attached and detached through AddClickHandler and RemoveClickHandler rather
 * than an event.
 */
namespace ViewerWindows
{
    /// <summary>
    /// Interaction logic for ClosableTabHeader.xaml
    /// </summary>
    public sealed partial class ClosableTabHeader : System.Windows.Controls.UserControl
    {
        private string header;
        private System.Windows.Controls.TabItem tabItem;

        /// <summary>
        /// Header and tab are stored before InitializeComponent, while PreviewImage can only be
        /// assigned after it, once the named element exists.
        /// </summary>
        public ClosableTabHeader(string Header, System.Windows.Controls.TabItem Tab)
        {
            this.Header = Header;
            this.SetTabItem(Tab);
            this.InitializeComponent();
            this.PreviewImage.Source = this.normalImage;
        }

        public delegate void ClickEventHandler(object sender, TabSelectedEventArgs e);
        /// <summary>
        /// Both icon URIs are relative and built once per type from a looked-up prefix, the
        /// application title and a looked-up suffix. Each header still creates its own BitmapImage
        /// from them.
        /// </summary>
        private static System.Uri normalImageUri = new System.Uri(StringTable.GetString(-24640302) + AppUtilities.AppTitle + StringTable.GetString(-24640294), System.UriKind.Relative);
        private static System.Uri hoverImageUri = new System.Uri(StringTable.GetString(-24640302) + AppUtilities.AppTitle + StringTable.GetString(-24640259), System.UriKind.Relative);
        private System.Windows.Media.Imaging.BitmapImage normalImage = new System.Windows.Media.Imaging.BitmapImage(normalImageUri);
        private System.Windows.Media.Imaging.BitmapImage hoverImage = new System.Windows.Media.Imaging.BitmapImage(hoverImageUri);
        private ClickEventHandler clickHandler;

        public string Header
        {
            get
            {
                return this.header;
            }
            set
            {
                this.header = value;
            }
        }

        public System.Windows.Controls.TabItem GetTabItem()
        {
            return this.tabItem;
        }

        public void SetTabItem(System.Windows.Controls.TabItem value)
        {
            this.tabItem = value;
        }

        /// <summary>
        /// Handlers combine into a multicast delegate, so adding the same handler twice calls it
        /// twice on each click.
        /// </summary>
        public void AddClickHandler(ClickEventHandler handler)
        {
            this.clickHandler += handler;
        }

        public void RemoveClickHandler(ClickEventHandler handler)
        {
            this.clickHandler -= handler;
        }

        private void PreviewImage_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The delegate becomes null again once every handler has been removed, hence the
            // check.
            if (this.clickHandler != null)
            {
                clickHandler(sender, new TabSelectedEventArgs(GetTabItem()));
            }
        }

        private void PreviewImage_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Swapping the icon on enter and leave gives the hover effect; the constructor
            // sets the normal icon first.
            this.PreviewImage.Source = this.hoverImage;
        }

        private void PreviewImage_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.PreviewImage.Source = this.normalImage;
        }
    }
}

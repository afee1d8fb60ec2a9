// Stand-in for the Revit 2026 host API (RevitAPIUI.dll, AdWindows.dll): the ribbon panel, its buttons and the AdWindows ribbon.
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string ToolTip { get; set; }
        public ImageSource ToolTipImage { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name) { Text = text; }
        public string Text { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { AssemblyName = assemblyName; ClassName = className; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData data) { Name = data.Name; }
        public string Name { get; }
        public string ItemText { get; set; }
        public bool Visible { get; set; } = true;
    }

    public abstract class RibbonButton : RibbonItem
    {
        private readonly ButtonData data;
        private ImageSource largeImage;
        // The image stays with the button data until set, so a button is made without touching an image type.
        protected RibbonButton(ButtonData data) : base(data) { ItemText = data.Text; this.data = data; }
        public ImageSource LargeImage { get => largeImage ?? data.LargeImage; set => largeImage = value; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data) { ClassName = data.ClassName; AvailabilityClassName = data.AvailabilityClassName; }
        public string ClassName { get; }
        public string AvailabilityClassName { get; }
    }

    public class PulldownButton : RibbonButton
    {
        private readonly List<RibbonItem> items = new();
        internal PulldownButton(PulldownButtonData data) : base(data) { }
        public IList<PushButton> GetItems() => items.OfType<PushButton>().ToList();
        public PushButton AddPushButton(PushButtonData buttonData) { var button = new PushButton(buttonData); items.Add(button); return button; }
        // A separator is no item: it only parts the buttons when drawn.
        public void AddSeparator() { }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new();
        internal RibbonPanel() { }
        public IList<RibbonItem> GetItems() => items.ToList();

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            // This stub accepts only push and pulldown button data, whereas Revit also adds other
            // kinds, such as split buttons, combo boxes and text boxes.
            RibbonItem item = itemData switch
            {
                PushButtonData push => new PushButton(push),
                PulldownButtonData pulldown => new PulldownButton(pulldown),
                _ => throw new ArgumentException("Unsupported item data.", nameof(itemData)),
            };
            if (items.Any(x => x.Name == item.Name)) throw new ArgumentException("An item with this name already exists.", nameof(itemData));
            items.Add(item);
            return item;
        }
    }
}

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        // Revit's own ribbon starts with its Modify tab.
        public static RibbonControl Ribbon { get; } = new RibbonControl { Tabs = { new RibbonTab { Id = "Modify", AutomationName = "Modify" } } };
    }

    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new();
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string AutomationName { get; set; }
        public ObservableCollection<RibbonPanel> Panels { get; } = new();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Name { get; set; }
    }
}

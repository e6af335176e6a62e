// Stand-in for the CAD host's ribbon API (the host ships it; no registry serves it): the item data
// the add-in fills in, and panels that record the items added to them. Names follow the host's.
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public enum ContextualHelpType
    {
        Url,
        ChmFile
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; }
    }

    // ---- item data ----

    public abstract class RibbonItemData
    {
        private ContextualHelp _contextualHelp;

        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public ImageSource ToolTipImage { get; set; }

        public void SetContextualHelp(ContextualHelp contextualHelp) => _contextualHelp = contextualHelp;
        public ContextualHelp GetContextualHelp() => _contextualHelp;
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name)
        {
            Text = text;
        }

        public string Text { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public class ToggleButtonData : PushButtonData
    {
        public ToggleButtonData(string name, string text, string assemblyName, string className)
            : base(name, text, assemblyName, className)
        {
        }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text)
        {
        }
    }

    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text)
        {
        }
    }

    public class RadioButtonGroupData : RibbonItemData
    {
        public RadioButtonGroupData(string name) : base(name)
        {
        }
    }

    public class ComboBoxData : RibbonItemData
    {
        public ComboBoxData(string name) : base(name)
        {
        }

        public ImageSource Image { get; set; }
    }

    public class ComboBoxMemberData : ButtonData
    {
        public ComboBoxMemberData(string name, string text) : base(name, text)
        {
        }

        public string GroupName { get; set; }
    }

    public class TextBoxData : RibbonItemData
    {
        public TextBoxData(string name) : base(name)
        {
        }

        public ImageSource Image { get; set; }
    }

    // ---- items ----

    public class RibbonItem
    {
        internal RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ItemText = (data as ButtonData)?.Text;
            ToolTip = data.ToolTip;
            LongDescription = data.LongDescription;
        }

        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }

        /// <summary>The item the host builds for a piece of item data.</summary>
        internal static RibbonItem Create(RibbonItemData data)
        {
            switch (data)
            {
                case PushButtonData push: return new PushButton(push);
                case SplitButtonData split: return new SplitButton(split);
                case PulldownButtonData pulldown: return new PulldownButton(pulldown);
                case RadioButtonGroupData group: return new RadioButtonGroup(group);
                case ComboBoxData comboBox: return new ComboBox(comboBox);
                case TextBoxData textBox: return new TextBox(textBox);
                default: throw new ArgumentException("This item data cannot go on a panel.", nameof(data));
            }
        }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PulldownButton : RibbonItem
    {
        private readonly List<PushButton> _buttons = new List<PushButton>();

        internal PulldownButton(PulldownButtonData data) : base(data)
        {
        }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = new PushButton(buttonData);
            _buttons.Add(button);
            return button;
        }

        public IList<PushButton> GetItems() => _buttons.AsReadOnly();
    }

    public class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData data) : base(data)
        {
        }
    }

    public class RadioButtonGroup : RibbonItem
    {
        private readonly List<PushButton> _buttons = new List<PushButton>();

        internal RadioButtonGroup(RadioButtonGroupData data) : base(data)
        {
        }

        public PushButton AddItem(ToggleButtonData buttonData)
        {
            var button = new PushButton(buttonData);
            _buttons.Add(button);
            return button;
        }

        public IList<PushButton> GetItems() => _buttons.AsReadOnly();
    }

    public class ComboBoxMember : RibbonItem
    {
        internal ComboBoxMember(ComboBoxMemberData data) : base(data)
        {
            GroupName = data.GroupName;
        }

        public string GroupName { get; }
    }

    /// <summary>A ribbon combo box (not the WPF one).</summary>
    public class ComboBox : RibbonItem
    {
        private readonly List<ComboBoxMember> _members = new List<ComboBoxMember>();

        internal ComboBox(ComboBoxData data) : base(data)
        {
        }

        public ComboBoxMember AddItem(ComboBoxMemberData memberData)
        {
            var member = new ComboBoxMember(memberData);
            _members.Add(member);
            return member;
        }

        public IList<ComboBoxMember> GetItems() => _members.AsReadOnly();
    }

    /// <summary>A ribbon text box (not the WPF one).</summary>
    public class TextBox : RibbonItem
    {
        internal TextBox(TextBoxData data) : base(data)
        {
        }

        public double Width { get; set; }
        public bool SelectTextOnFocus { get; set; }
        public bool ShowImageAsButton { get; set; }
        public string PromptText { get; set; }
    }

    /// <summary>A panel on a ribbon tab; it records the items added to it, in order.</summary>
    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            var item = RibbonItem.Create(itemData);
            _items.Add(item);
            return item;
        }

        /// <summary>
        /// Each item is added to the same list as a separate AddItem call would add it, and the
        /// items come back as a plain list. In the host's API, the two or three items are instead
        /// arranged in one vertical stack on the panel.
        /// </summary>
        public IList<RibbonItem> AddStackedItems(RibbonItemData itemData1, RibbonItemData itemData2)
        {
            return new List<RibbonItem> { AddItem(itemData1), AddItem(itemData2) };
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData itemData1, RibbonItemData itemData2, RibbonItemData itemData3)
        {
            return new List<RibbonItem> { AddItem(itemData1), AddItem(itemData2), AddItem(itemData3) };
        }

        /// <summary>A separator adds no item.</summary>
        public void AddSeparator()
        {
        }

        /// <summary>Items added after this go to the panel's slide-out; the stand-in keeps them in the same list.</summary>
        public void AddSlideOut()
        {
        }

        public IList<RibbonItem> GetItems() => _items.AsReadOnly();
    }
}

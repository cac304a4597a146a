// Stand-in for the FormLib library (FormLib.dll): a form's Resize event and MinimizeBox, and context
// menus for controls.
using System;
using System.Windows.Forms;

namespace FormLib
{
    public class FormLib
    {
        private readonly Form form;

        public FormLib(Form form, object program)
        {
            this.form = form;
            form.Resize += (sender, e) => Resize?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Resize;

        public bool MinimizeBox
        {
            get { return form.MinimizeBox; }
            set { form.MinimizeBox = value; }
        }

        public void AddContextMenu(Control control, object menu)
        {
            control.ContextMenu = (System.Windows.Forms.ContextMenu)menu;
        }
    }

    public class ContextMenu
    {
        private readonly System.Windows.Forms.ContextMenu menu = new System.Windows.Forms.ContextMenu();

        public event EventHandler Click;

        // The text of the item last clicked.
        public string SelectedText { get; private set; } = "";

        // The menu to attach with FormLib.AddContextMenu.
        public object Value
        {
            get { return menu; }
        }

        public void AddItem(string text)
        {
            menu.MenuItems.Add(new MenuItem(text, (sender, e) =>
            {
                SelectedText = ((MenuItem)sender).Text;
                Click?.Invoke(this, EventArgs.Empty);
            }));
        }
    }
}

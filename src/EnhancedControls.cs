// The program's controls: each is registered in htControls under its name, and AddEvents joins
// its events to the subs "<name>_<event>" in htSubs (a sub that is not there is not called).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    /// <summary>
    /// Each control class below implements this by handing the event to SubCall.Join, so a sub can
    /// be joined to any public event of a control, not only to the one its AddEvents joins.
    /// </summary>
    public interface IEnhancedControl
    {
        void AddRunTimeEvent(string eventName, string subName);
    }

    /// <summary>Calls one sub of the program when the event it is joined to fires.</summary>
    internal sealed class SubCall
    {
        private readonly b4p program;
        private readonly string sub;

        /// <summary>
        /// Only Join creates instances, so each joined event gets its own SubCall holding the
        /// program and the sub's name.
        /// </summary>
        private SubCall(b4p program, string sub)
        {
            this.program = program;
            // Lowercased once here, so the keys in htSubs must be lowercase: a sub given as
            // "Form1_Close" is looked up as "form1_close".
            this.sub = sub.ToLowerInvariant();
        }

        /// <summary>
        /// Sender and arguments are ignored. Because a delegate may be bound to a method whose
        /// parameters are base types of its own, this one method serves handler types such as
        /// EventHandler and CancelEventHandler alike.
        /// </summary>
        public void Run(object sender, EventArgs e)
        {
            // The sub is looked up each time the event fires, not when it is joined, so a sub
            // added to htSubs later is still found. A missing key, or a value that is not a del0,
            // gives null and the event does nothing.
            del0 handler = program.htSubs[sub] as del0;
            if (handler != null)
                handler();
        }

        public static void Join(b4p program, object target, string eventName, string sub)
        {
            // The event is found on the target's runtime type, public and instance only, with the
            // case ignored, so "closing" matches Closing. eventName must name such an event;
            // otherwise GetEvent gives null and the next line throws.
            EventInfo ev = target.GetType().GetEvent(eventName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            // The delegate type comes from the event itself, and the SubCall instance is bound as
            // Run's target, so each joined event calls its own sub.
            ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, new SubCall(program, sub), typeof(SubCall).GetMethod("Run")));
        }
    }

    /// <summary>
    /// A borderless form set to the primary screen's working area, whose background is a bitmap of
    /// that size that graphics draws into.
    /// </summary>
    public class CEnhancedForm : Form, IEnhancedControl
    {
        private readonly b4p program;
        public string name;
        /// <summary>
        /// Set to true by the main form's close sub to keep that form open; OnClosing resets it
        /// before each close.
        /// </summary>
        public bool cancelClose;
        public readonly Graphics graphics;

        public CEnhancedForm(b4p program)
        {
            this.program = program;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.WorkingArea;
            // Width and Height already hold the working area set on the line before, so the bitmap
            // matches the screen. Created before Bounds were set, it would have the default form
            // size.
            BackgroundImage = new Bitmap(Width, Height);
            graphics = Graphics.FromImage(BackgroundImage);
        }

        /// <summary>The first form shown is the main form, which the constructor of b4p runs.</summary>
        public void show()
        {
            // The first call only records the form as both shownForm and mainForm, without calling
            // Show. Nothing here sets shownForm again, so every later call, on any form, takes the
            // else branch.
            if (program.shownForm == null)
                program.shownForm = program.mainForm = this;
            else
            {
                Show();
                Activate();
            }
        }

        /// <summary>Hides the form so it can be shown again.</summary>
        public void close()
        {
            Hide();
        }

        public void AddEvents()
        {
            // The sub's name is lowercased in SubCall, so the case of name does not matter here.
            AddRunTimeEvent("Closing", name + "_close");
        }

        public void AddRunTimeEvent(string eventName, string subName)
        {
            SubCall.Join(program, this, eventName, subName);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // While the program quits, base.OnClosing is skipped, so no close sub runs and nothing
            // cancels the close.
            if (program.quitFlag)
                return;
            // A form other than the main one is never closed, only hidden, so show can bring it
            // back. Its Closing subs are not run, because base.OnClosing is not reached.
            if (this != program.mainForm)
            {
                e.Cancel = true;
                Hide();
                return;
            }
            // Reset before base.OnClosing raises Closing, which runs the "<name>_close" sub
            // through SubCall. A sub that sets cancelClose to true keeps the main form open, and a
            // true left over from an earlier close cannot carry into this one.
            cancelClose = false;
            base.OnClosing(e);
            // Assigned after the event has run, so the sub's flag decides. Whatever a handler
            // wrote to e.Cancel directly is overwritten.
            e.Cancel = cancelClose;
        }

        /// <summary>The main form closing, shown or not yet shown, ends the program.</summary>
        protected override void Dispose(bool disposing)
        {
            // Only the main form's own disposal, outside a quit, ends the program: CloseProgram
            // runs first, then ExitThread stops this thread's message loop. When quitFlag is
            // already set, the form is only disposed.
            if (disposing && this == program.mainForm && !program.quitFlag)
            {
                program.CloseProgram();
                Application.ExitThread();
            }
            // Runs in every case, after the program has been closed.
            base.Dispose(disposing);
        }
    }

    public class CEnhancedMenu : MenuItem, IEnhancedControl
    {
        private readonly b4p program;
        public string name;

        public CEnhancedMenu(b4p program)
        {
            this.program = program;
        }

        /// <summary>Attaches the item to a form's main menu or to a menu, by the parent's name.</summary>
        public void AddToObject(string parentName)
        {
            // The parent is looked up by parentName exactly as given, with no "_" prefix and no
            // lowercasing. The value must be a Form or a MenuItem; any other value, or a missing
            // key, makes the cast or the MenuItems call throw.
            object parent = program.htControls[parentName];
            Form form = parent as Form;
            if (form == null)
                ((MenuItem)parent).MenuItems.Add(this);
            else
            {
                // The first item added to a form creates its MainMenu. Later items are added to
                // that same menu, in the order of the calls.
                if (form.Menu == null)
                    form.Menu = new MainMenu();
                form.Menu.MenuItems.Add(this);
            }
        }

        public void AddEvents()
        {
            AddRunTimeEvent("Click", name + "_click");
        }

        public void AddRunTimeEvent(string eventName, string subName)
        {
            SubCall.Join(program, this, eventName, subName);
        }
    }

    public class CEnhancedTextBox : TextBox, IEnhancedControl
    {
        private readonly b4p program;
        public string name;
        /// <summary>Set by a keypress sub to reject the key.</summary>
        public bool handled;

        public CEnhancedTextBox(b4p program)
        {
            this.program = program;
        }

        public bool multiline
        {
            get { return Multiline; }
            set { Multiline = value; }
        }

        public void AddEvents()
        {
            AddRunTimeEvent("GotFocus", name + "_gotfocus");
            // KeyPress is joined with its own handler, not through SubCall, because its sub is a
            // del1 that takes the key as a string and can reject it.
            KeyPress += delegate(object sender, KeyPressEventArgs e)
            {
                // Looked up on each key. If there is no such sub, the key is left as it is.
                del1 sub = program.htSubs[name + "_keypress"] as del1;
                if (sub == null)
                    return;
                // Reset before each call so that a key rejected earlier does not reject this one.
                // For example, if the sub sets handled to true for "a", e.Handled becomes true and
                // the box does not insert the "a".
                handled = false;
                sub(e.KeyChar.ToString());
                e.Handled = handled;
            };
        }

        public void AddRunTimeEvent(string eventName, string subName)
        {
            SubCall.Join(program, this, eventName, subName);
        }
    }

    public class CEnhancedButton : Button, IEnhancedControl
    {
        private readonly b4p program;
        public string name;

        public CEnhancedButton(b4p program)
        {
            this.program = program;
            // Mono draws a caption 4 pixels inside the padding on each side and leaves it out
            // when it does not fit; the handheld's 20-pixel buttons need that room for their text.
            Padding = new Padding(-4);
        }

        public void AddEvents()
        {
            AddRunTimeEvent("Click", name + "_click");
        }

        public void AddRunTimeEvent(string eventName, string subName)
        {
            SubCall.Join(program, this, eventName, subName);
        }
    }

    public class CEnhancedCheckBox : CheckBox, IEnhancedControl
    {
        private readonly b4p program;
        public string name;

        public CEnhancedCheckBox(b4p program)
        {
            this.program = program;
        }

        public void AddEvents()
        {
            AddRunTimeEvent("Click", name + "_click");
        }

        public void AddRunTimeEvent(string eventName, string subName)
        {
            SubCall.Join(program, this, eventName, subName);
        }
    }

    public class CEnhancedLabel : Label, IEnhancedControl
    {
        private readonly b4p program;
        public string name;

        public CEnhancedLabel(b4p program)
        {
            this.program = program;
        }

        public void AddEvents()
        {
            AddRunTimeEvent("Click", name + "_click");
        }

        public void AddRunTimeEvent(string eventName, string subName)
        {
            SubCall.Join(program, this, eventName, subName);
        }
    }

    public class CEnhancedPanel : Panel, IEnhancedControl
    {
        private readonly b4p program;
        public string name;

        public CEnhancedPanel(b4p program)
        {
            this.program = program;
        }

        public void AddEvents()
        {
            AddRunTimeEvent("Click", name + "_click");
        }

        public void AddRunTimeEvent(string eventName, string subName)
        {
            SubCall.Join(program, this, eventName, subName);
        }
    }

    public class CEnhancedImage : PictureBox, IEnhancedControl
    {
        private readonly b4p program;
        public string name;

        public CEnhancedImage(b4p program)
        {
            this.program = program;
        }

        public string MyImageMode
        {
            // Only the exact, case-sensitive string "cStretchImage" stretches the image; every
            // other value, including a null, gives Normal.
            set { SizeMode = value == "cStretchImage" ? PictureBoxSizeMode.StretchImage : PictureBoxSizeMode.Normal; }
        }

        public Image MyBitmap
        {
            get { return Image; }
            set { Image = value; }
        }

        public void AddEvents()
        {
            AddRunTimeEvent("Click", name + "_click");
        }

        public void AddRunTimeEvent(string eventName, string subName)
        {
            SubCall.Join(program, this, eventName, subName);
        }
    }

    public class CEnhancedNumUpDown : NumericUpDown, IEnhancedControl
    {
        private readonly b4p program;
        public string name;

        public CEnhancedNumUpDown(b4p program)
        {
            this.program = program;
        }

        public void AddEvents()
        {
            AddRunTimeEvent("ValueChanged", name + "_valuechanged");
        }

        public void AddRunTimeEvent(string eventName, string subName)
        {
            SubCall.Join(program, this, eventName, subName);
        }
    }

    public class CEnhancedCombo : ComboBox, IEnhancedControl
    {
        private readonly b4p program;
        public string name;

        public CEnhancedCombo(b4p program)
        {
            this.program = program;
        }

        public void AddEvents()
        {
            // The sub is named "<name>_selectionchanged", not after the SelectedIndexChanged event
            // it is joined to.
            AddRunTimeEvent("SelectedIndexChanged", name + "_selectionchanged");
        }

        public void AddRunTimeEvent(string eventName, string subName)
        {
            SubCall.Join(program, this, eventName, subName);
        }
    }

    /// <summary>ShowError and CloseProgram find the program's timers by this base type.</summary>
    public class CEnhancedTimer : Timer, IEnhancedControl
    {
        private readonly b4p program;
        public string name;

        public CEnhancedTimer(b4p program)
        {
            this.program = program;
        }

        public void AddEvents()
        {
            AddRunTimeEvent("Tick", name + "_tick");
        }

        public void AddRunTimeEvent(string eventName, string subName)
        {
            SubCall.Join(program, this, eventName, subName);
        }
    }

    /// <summary>
    /// Names the library objects (htShemotAzamim: object to its name) and routes their events:
    /// MetapelEruim is the one handler of them all and calls the sub "<name>_<event>".
    /// </summary>
    public class CEnhancedObject
    {
        private readonly b4p program;
        /// <summary>
        /// Keys are the library objects themselves and values are their names. MetapelEruim finds
        /// the sender's name here.
        /// </summary>
        public Hashtable htShemotAzamim = new Hashtable();

        public CEnhancedObject(b4p program)
        {
            this.program = program;
        }

        /// <summary>The object registered as "_" + the lowercased name, e.g. "OptionsForm" gives _optionsform.</summary>
        public object GetControlStringOrRef(string name)
        {
            // A name that is not registered gives null, as Hashtable's indexer does for a missing
            // key.
            return program.htControls["_" + name.ToLowerInvariant()];
        }

        public void MetapelEruim(object sender, EventArgs e)
        {
            string name = htShemotAzamim[sender] as string;
            // An object that is not in htShemotAzamim raises nothing.
            if (name == null)
                return;
            // The handler cannot tell which event fired, so it tries each public event of the
            // sender's type and runs the first "<name>_<event>" sub that exists, then stops.
            // GetEvents has no fixed order, so if one object has subs for two events, the sub that
            // runs is whichever comes first, for either event.
            foreach (EventInfo ev in sender.GetType().GetEvents())
            {
                // Only the event's name is lowercased here; name is used as it was registered.
                del0 sub = program.htSubs[name + "_" + ev.Name.ToLowerInvariant()] as del0;
                if (sub != null)
                {
                    sub();
                    return;
                }
            }
        }

        public void AddRunTimeEvent(object target, string name, string eventName, string subName)
        {
            // Joins the event through SubCall, as the controls do.
            SubCall.Join(program, target, eventName, subName);
        }
    }
}

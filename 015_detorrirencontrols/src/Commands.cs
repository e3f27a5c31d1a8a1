/*
 * Models a command with text, images and enabled, visible and switched flags, raising a change
 * event only when a flag's value actually changes. NotifyAction fires Action and then, for switch
 * commands with AutoSwitch on, toggles Switched, which raises SwitchedChanged. GetCurrentImage
 * picks the image from the switch state, and the separator subclass ignores invocation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace de.torriren.controls
{
    public class Command
    {
        public event EventHandler Action;
        public event EventHandler SwitchedChanged;
        public event EventHandler EnabledChanged;
        public event EventHandler VisibleChanged;

        /// <summary>
        /// Gets a value indicating whether this command represents a switch.
        /// </summary>
        public bool IsSwitch { get; set; }

        public Image Image { get; set; }

        public Image ImageSwitched { get; set; }

        public string Text { get; set; }

        public string Description { get; set; }

        public bool AutoSwitch { get; set; }

        public object Tag { get; set; }

        private bool enabled;

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Assigning the value already held returns here, so no change event is raised.
                if (enabled == value) return;
                enabled = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, new EventArgs());
            }
        }

        private bool visible;

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value) return;
                visible = value;
                if (VisibleChanged != null)
                    VisibleChanged(this, new EventArgs());
            }
        }

        private bool switched;

        public bool Switched
        {
            get { return switched; }
            set
            {
                if (switched == value) return;
                switched = value;
                if (SwitchedChanged != null)
                    SwitchedChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Passes no description or image, so the command is not a switch.
        /// </summary>
        public Command() : this("Befehl", null, null)
        {
        }

        public Command(string text, string description, Image image)
        {
            Text = text;
            Description = description;
            Image = image;
            AutoSwitch = true;
            // Setting these from false raises EnabledChanged and VisibleChanged, but no handler
            // can be attached yet during construction.
            Enabled = true;
            Visible = true;
        }

        public Command(string text, string description, Image image, Image imageSwitched)
            : this(text, description, image)
        {
            ImageSwitched = imageSwitched;
            // Only this constructor marks the command as a switch, though IsSwitch can also be set
            // later.
            IsSwitch = true;
        }

        public virtual void NotifyAction()
        {
            // A disabled command neither raises Action nor toggles.
            if (!Enabled) return;
            if (Action != null)
                Action(this, new EventArgs());
            // The toggle runs after the Action handlers, so they still see the previous Switched
            // value.
            if (IsSwitch && AutoSwitch)
                Switched = !Switched;
        }

        public Image GetCurrentImage()
        {
            // A switched command with no ImageSwitched falls back to Image.
            if (IsSwitch && Switched && ImageSwitched != null)
                return ImageSwitched;

            return Image;
        }
    }

    class CommandSeparator : Command
    {
        /// <summary>
        /// The empty body means invoking a separator does nothing, even when it is enabled.
        /// </summary>
        public override void NotifyAction()
        {}
    }
}

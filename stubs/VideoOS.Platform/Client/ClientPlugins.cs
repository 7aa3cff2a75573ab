// Stand-in for the host SDK (not the real SDK): bases of the client's workspace toolbar and settings panel plug-ins.
using System;
using VideoOS.Platform;

namespace VideoOS.Platform.Client
{
    public enum ToolbarPluginOverflowMode
    {
        AsNeeded,
        Always,
        Never,
    }

    /// <summary>
    /// A button of the workspace toolbar; the host creates one instance per workspace window.
    /// </summary>
    public abstract class WorkSpaceToolbarPlugin
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        public abstract WorkSpaceToolbarPluginInstance GenerateWorkSpaceToolbarPluginInstance();
    }

    public abstract class WorkSpaceToolbarPluginInstance
    {
        public string Title { get; set; }

        public bool Visible { get; set; } = true;

        public abstract void Init(Item window);

        /// <summary>
        /// The user pressed the button.
        /// </summary>
        public abstract void Activate();

        public abstract void Close();
    }

    /// <summary>
    /// A page of the client's settings dialog (its control is WPF).
    /// </summary>
    public abstract class SettingsPanelPlugin
    {
        public abstract Guid Id { get; }

        public abstract string Title { get; }

        public abstract void Init();

        public abstract void Close();

        public abstract System.Windows.Controls.UserControl GenerateUserControl();

        public abstract void CloseUserControl();

        public abstract bool TrySaveChanges(out string errorMessage);
    }

    /// <summary>
    /// An add-on to one image viewer of the client.
    /// </summary>
    public class ImageViewerAddOn
    {
    }
}

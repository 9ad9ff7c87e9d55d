// Stand-in for Office's command bars (Microsoft.Office.Core, part of the host program): bars
// and buttons kept in memory. Execute() raises a button's Click as a user's click does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Controls are kept in plain lists in call order; an unknown bar name throws ArgumentException
    /// here, where Office raises a COM error.
    /// </summary>
    public enum MsoControlType { msoControlButton = 1 }

    public enum MsoBarPosition { msoBarTop = 1 }

    public enum MsoButtonStyle { msoButtonCaption = 2 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars : IEnumerable
    {
        internal List<CommandBar> aBars = new List<CommandBar>();

        public int Count { get { return aBars.Count; } }

        /// <summary>A bar by its name, or by its place counted from 1.</summary>
        public CommandBar this[object Index]
        {
            get
            {
                if (Index is int) { return aBars[(int)Index - 1]; }
                CommandBar oBar = aBars.Find(b => b.Name == Index.ToString());
                if (oBar == null) { throw new ArgumentException("No command bar named " + Index); }
                return oBar;
            }
        }

        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            CommandBar oBar = new CommandBar(this, Name == null || Name == Type.Missing ? "Custom " + (aBars.Count + 1) : Name.ToString());
            aBars.Add(oBar);
            return oBar;
        }

        public IEnumerator GetEnumerator() { return aBars.ToArray().GetEnumerator(); }
    }

    public class CommandBar
    {
        private CommandBars oBars;
        private CommandBarControls oControls = new CommandBarControls();

        internal CommandBar(CommandBars oParent, string sName) { oBars = oParent; Name = sName; }

        public string Name { get; set; }
        public bool Visible { get; set; }
        public CommandBarControls Controls { get { return oControls; } }

        public void Delete() { oBars.aBars.Remove(this); }
    }

    public class CommandBarControls : IEnumerable
    {
        internal List<CommandBarControl> aControls = new List<CommandBarControl>();

        public int Count { get { return aControls.Count; } }

        public CommandBarControl this[object Index] { get { return aControls[Convert.ToInt32(Index) - 1]; } }

        /// <summary>
        /// Type and Before are ignored: each control is a button added at the end, where Office
        /// makes the type asked for and places it before the given control.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            CommandBarControl oControl = new CommandBarButton(this);
            aControls.Add(oControl);
            return oControl;
        }

        public IEnumerator GetEnumerator() { return aControls.ToArray().GetEnumerator(); }
    }

    public class CommandBarControl
    {
        private CommandBarControls oControls;

        internal CommandBarControl(CommandBarControls oParent) { oControls = oParent; Visible = true; }

        public string Caption { get; set; }
        public string Tag { get; set; }
        public bool Visible { get; set; }

        public void Delete(object Temporary = null) { oControls.aControls.Remove(this); }
    }

    public class CommandBarButton : CommandBarControl
    {
        internal CommandBarButton(CommandBarControls oParent) : base(oParent) { }

        public MsoButtonStyle Style { get; set; }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        /// <summary>Clicks the button: its Click handlers run as they do for a user's click.</summary>
        public void Execute()
        {
            bool bCancelDefault = false;
            _CommandBarButtonEvents_ClickEventHandler oClick = Click;
            if (oClick != null) { oClick(this, ref bCancelDefault); }
        }
    }
}

/*
 * Hosts dockable bars inside the Control passed in as the frame's client, keeping that control's
 * child collection in step with the bars the base class records. The constructor casts the client
 * to Control and caches its child collection. Add puts the bar's control into that collection
 * before the base class registers the bar, and PostAdd then asks Ambient to recompute the layout.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

namespace DravoTec.WinForms.Internal {
  public sealed class DockableFrame : DockableFrameCore {
    Control container;
    #region Frame UI members
    Control.ControlCollection controls;
    internal Control.ControlCollection Controls {
      get { return controls; }
      set { controls = value; }
    }
    internal Control Container {
      get { return container; }
    }
    /// <summary>
    /// Reports the client control's display area; the setter discards assignments, so the value
    /// always follows the control.
    /// </summary>
    public override System.Drawing.Rectangle OutsideRectangle {
      get { return container.DisplayRectangle; }
      set { }
    }

    #endregion

    internal DockableFrame(IFrameClient client) : base(client) {
      container = (Control) client;
      controls = container.Controls;
    }

    public override void Add(IDockableBar bar, bool designMode) {
      Control barControl = bar.Control;
      // Design-mode bars are added disabled, so they take no input.
      if (designMode) {
        barControl.Enabled = false;
      }
      controls.Add(barControl);
      base.Add(bar, designMode);
      // Tells the new bar whether the container is currently visible, because the bar may join a
      // frame that is already shown or hidden.
      bar.BarEvent(BarEvent.ParentVisible, container.Visible);
    }

    public override void PostAdd(IDockableBar bar) {
      Ambient.RecalcLayout();
    }

    public override void DeleteAll(bool disposing, object controlMain) {
      // Walks indices downward because disposing a child control detaches it from its parent's
      // collection, which would shift any indices above it.
      for (int i = Controls.Count - 1; i >= 0; i--) {
        Control item = Controls[i];
        if (disposing) {
          item.Dispose();
        }
      }

      Controls.Clear();
      if (disposing) {
        foreach (object bar in this.Bars) {
          IDisposable disposable = bar as IDisposable;
          if (disposable != null) {
            disposable.Dispose();
          }
        }
      }

      base.DeleteAll(disposing, controlMain);
    }

    public override void RemoveBar(IDockableBar barImpl) {
      Controls.Remove(barImpl.Control);
      base.RemoveBar(barImpl);
    }
  }
}

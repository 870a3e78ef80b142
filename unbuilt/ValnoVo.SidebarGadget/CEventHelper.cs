/*
 * Relays events raised by a presenter object to native gadget code. Attach stores a gadget
 * pointer, then uses reflection to look up each named event on the presenter's type and adds a
 * delegate bound to a boxed helper value. Each handler later passes the stored pointer, and for
 * some events the sender and arguments, to a Module1 function.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct CEventHelper
{
    /// <summary>
    /// Native gadget passed to each Module1 call below; it is set only by Attach and holds a null
    /// pointer until then.
    /// </summary>
    unsafe private CGadget* m_pGadget;

    unsafe public void Attach(ValueType helper, CGadget* pGadget, Object presenter, Type typePresenter)
    {
        this.m_pGadget = pGadget;

        // One-element argument array reused for every add accessor call; its slot is overwritten
        // before each Invoke.
        object[] parameters = new object[1];

        EventInfo eventInfoGadgetPresenterGadgetDirty = typePresenter.GetEvent("GadgetDirty");
        // The delegate targets the boxed helper rather than this instance, so handler calls read
        // the fields of that box.
        EventHandler onGadgetDirty = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), helper, "OnGadgetDirty");
        parameters[0] = onGadgetDirty;
        eventInfoGadgetPresenterGadgetDirty.GetAddMethod().Invoke(presenter, parameters);

        EventInfo eventInfoGadgetPresenterMultiUIChanged = typePresenter.GetEvent("MultiUIChanged");
        EventHandler onMultiUIChanged = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), helper, "OnMultiUIChanged");
        parameters[0] = onMultiUIChanged;
        eventInfoGadgetPresenterMultiUIChanged.GetAddMethod().Invoke(presenter, parameters);

        EventInfo eventInfoGadgetPresenterGadgetVisible = typePresenter.GetEvent("GadgetVisible");
        EventHandler onGadgetVisible = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), helper, "OnGadgetVisible");
        parameters[0] = onGadgetVisible;
        eventInfoGadgetPresenterGadgetVisible.GetAddMethod().Invoke(presenter, parameters);

        EventInfo eventInfoGadgetPresenterPersistSettings = typePresenter.GetEvent("PersistSettings");
        EventHandler onPersistSettings = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), helper, "OnPersistSettings");
        parameters[0] = onPersistSettings;
        eventInfoGadgetPresenterPersistSettings.GetAddMethod().Invoke(presenter, parameters);

        EventInfo eventInfoGadgetPresenterErrorChanged = typePresenter.GetEvent("ErrorChanged");
        EventHandler onErrorChanged = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), helper, "OnErrorChanged");
        parameters[0] = onErrorChanged;
        eventInfoGadgetPresenterErrorChanged.GetAddMethod().Invoke(presenter, parameters);
    }

    unsafe public void OnGadgetDirty(Object sender, EventArgs args)
    {
        Module1.GadgetOnDirtyEvent(m_pGadget, sender, args);
    }

    unsafe public void OnGadgetVisible(Object sender, EventArgs args)
    {
        // Only the pointer is forwarded; sender and args are dropped for this event.
        Module1.GadgetOnVisibleEvent(m_pGadget);
    }
    unsafe public void OnPersistSettings(Object sender, EventArgs args)
    {
        Module1.GadgetOnPersistSettingsEvent(m_pGadget, sender, args);
    }
}

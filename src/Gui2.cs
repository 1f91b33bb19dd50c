/*
 * Holds every view of a scene as a readonly field. Views collects them by reflection on each
 * access, and Update refreshes the visible ones every frame. The grab is a single slot: Press
 * fills it, and Release or CancelGrabTouches empties it. Release runs the tap only if the slot was
 * still full, which is how Host's Click drives buttons.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The GUI of a scene: its views, and the control a touch is holding (a button or a level button), which is
/// tapped when the touch comes up unless a drag cancelled the grab.
/// </summary>
public class Gui2 : SingletonMonoBehaviour<Gui2>
{
    public Camera MainCamera;
    public Gui2View OnlyTouchView;

    /// <summary>
    /// Every public readonly field holding a Gui2View is listed by Views under its field name, for
    /// example "PauseView". MainCamera and OnlyTouchView are not readonly, so they aren't listed.
    /// </summary>
    public readonly Gui2View BackButtonView = new Gui2View();
    public readonly Gui2View BouncyHintView = new Gui2View();
    public readonly Gui2CurrencyCounterView CoinCounterView = new Gui2CurrencyCounterView();
    public readonly Gui2StoreView CoinStoreView = new Gui2StoreView(StoreManager.CoinId);
    public readonly Gui2CompleteStatueView CompleteStatueRewardView = new Gui2CompleteStatueView();
    public readonly Gui2CompleteStatueView CompleteStatueView = new Gui2CompleteStatueView();
    public readonly Gui2View CounterView = new Gui2View();
    public readonly Gui2CurrencyCounterView CurrencyCounterView = new Gui2CurrencyCounterView();
    public readonly Gui2DownloadingView DownloadingView = new Gui2DownloadingView();
    public readonly Gui2View DrillHeadHintView = new Gui2View();
    public readonly Gui2EndGameView EndGameView = new Gui2EndGameView();
    /// <summary>
    /// The delegate looks up RunnerMenu.Instance only when tapped, not when the view is built.
    /// </summary>
    public readonly Gui2ButtonView EndlessButtonView = new Gui2ButtonView(delegate { RunnerMenu.Instance.ShowEndless(); });
    public readonly Gui2EndlessTutorialView EndlessTutorialView = new Gui2EndlessTutorialView();
    public readonly Gui2ButtonView LevelsButtonView = new Gui2ButtonView(delegate { RunnerMenu.Instance.ShowLevels(); });
    public readonly Gui2LevelView LevelView = new Gui2LevelView();
    public readonly Gui2OpenChestView OpenChestView = new Gui2OpenChestView();
    public readonly Gui2View PauseView = new Gui2View();
    public readonly Gui2View PowerupAdMessageView = new Gui2View();
    public readonly Gui2View PowerUpStoreButtonView = new Gui2View();
    public readonly Gui2View PowerUpsView = new Gui2View();
    public readonly Gui2View RateUsMessageView = new Gui2View();
    public readonly Gui2StoreView ReviveStoreView = new Gui2StoreView(StoreManager.ReviveId);
    public readonly Gui2ReviveView ReviveView = new Gui2ReviveView();
    public readonly Gui2SettingsView SettingsView = new Gui2SettingsView();
    public readonly Gui2StoreProcessView StoreProcessView = new Gui2StoreProcessView();

    /// <summary>
    /// Release only checks whether this is set, while IsGrabbingType tests its type.
    /// </summary>
    private object grabbed;

    /// <summary>
    /// Every view, by its name.
    /// </summary>
    public Dictionary<string, Gui2View> Views
    {
        get
        {
            Dictionary<string, Gui2View> views = new Dictionary<string, Gui2View>();
            // GetType includes fields declared by subclasses, and the dictionary is rebuilt on
            // every read.
            foreach (FieldInfo member in GetType().GetFields())
            {
                if (member.IsInitOnly && member.GetValue(this) is Gui2View view)
                {
                    views[member.Name] = view;
                }
            }
            return views;
        }
    }

    public bool IsGrabbingAny
    {
        get { return grabbed != null; }
    }

    public bool IsGrabbingType<T>()
    {
        return grabbed is T;
    }

    public void CancelGrabTouches()
    {
        // A cancelled grab makes the next Release run no tap.
        grabbed = null;
    }

    /// <summary>
    /// A touch goes down on a control.
    /// </summary>
    public void Press(object control)
    {
        grabbed = control;
    }

    /// <summary>
    /// The touch comes up: the held control is tapped, unless the grab was cancelled.
    /// </summary>
    public void Release(Action tap)
    {
        // The tap comes from the caller rather than from the grabbed control; Host, for example,
        // presses a button and passes its Click.
        bool tapped = grabbed != null;
        grabbed = null;
        if (tapped && tap != null)
        {
            tap();
        }
    }

    void Update()
    {
        foreach (Gui2View view in Views.Values)
        {
            if (view.Visible)
            {
                view.Refresh();
            }
        }
    }
}

using System;
using System.Collections.Generic;

/// <summary>
/// A view of the GUI: shown or hidden, with named labels and buttons. Nothing is drawn: the host prints the
/// visible views. Showing and hiding take no time, animated or not.
/// </summary>
public class Gui2View
{
    public readonly List<Gui2Label> Labels = new List<Gui2Label>();
    public readonly List<Gui2Button> Buttons = new List<Gui2Button>();

    public bool Visible { get; private set; }

    public virtual void Show()
    {
        Visible = true;
        Refresh();
    }

    public virtual void Hide()
    {
        Visible = false;
    }

    public void ShowAnimated()
    {
        Show();
    }

    public void HideAnimated()
    {
        Hide();
    }

    /// <summary>
    /// Brings the labels up to date; Gui2 calls it every frame while the view is visible.
    /// </summary>
    public virtual void Refresh()
    {
    }

    protected Gui2Label AddLabel(string name)
    {
        Gui2Label label = new Gui2Label(name);
        Labels.Add(label);
        return label;
    }

    protected Gui2Button AddButton(string name, Action click = null)
    {
        Gui2Button button = new Gui2Button(name) { Click = click };
        Buttons.Add(button);
        return button;
    }
}

public class Gui2Label
{
    public readonly string Name;
    public string text = "";

    public Gui2Label(string name)
    {
        Name = name;
    }
}

public class Gui2Button
{
    public readonly string Name;
    public Action Click;

    public Gui2Button(string name)
    {
        Name = name;
    }
}

/// <summary>
/// A view that is one button.
/// </summary>
public class Gui2ButtonView : Gui2View
{
    public readonly Gui2Button Button;

    public Gui2ButtonView(Action click)
    {
        Button = AddButton("Button", click);
    }
}

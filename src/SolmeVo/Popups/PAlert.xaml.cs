/*
 * Shows a titled message popup where the caller picks which buttons are visible and handles
 * presses through events; the popup never closes itself.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using System.Windows.Input;

namespace SolmeVo.Popups;

public partial class PAlert : Popup
{
    public event EventHandler? NaoClicked;
    public event EventHandler? SimClicked;
    public event EventHandler? OkClicked;
    public event EventHandler? FecharClicked;
    
    public PAlert()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Only toggles visibility, so nothing stops both button groups, or neither, from showing.
    /// </summary>
    public void SetContent(string title, string message, bool btn, bool btns, bool boxview1, bool boxview2)
    {
        Titulo.Text = title;
        Corpo.Text = message;
        Btn.IsVisible = btn;
        Btns.IsVisible = btns;
        BoxView1.IsVisible = boxview1;
        BoxView2.IsVisible = boxview2;
    }

    private void BtnNao(object sender, EventArgs e)
    {
        // With no subscriber a press does nothing; the sender is the popup, not the button.
        NaoClicked?.Invoke(this, EventArgs.Empty);        
    }

    private void BtnSim(object sender, EventArgs e)
    {
        SimClicked?.Invoke(this, EventArgs.Empty);
    }

    private void BtnOk(object sender, EventArgs e)
    {
        OkClicked?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Each read builds a new Command; running it raises FecharClicked.
    /// </summary>
    public ICommand BtnFechar => new Command(() =>
    {
        FecharClicked?.Invoke(this, EventArgs.Empty);
    });
}

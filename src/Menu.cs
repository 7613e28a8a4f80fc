/*
 * Drives the main menu, where plain labels act as buttons: hovering brightens a label and plays a
 * hover sound, leaving dims it, and a mouse press runs its action. New Game emits StartGame, Quit
 * ends the scene tree, and Credits hides the menu labels, shows Back and plays the "scrollUp"
 * animation. When that animation finishes, or Back is pressed, exitCredits brings the menu back.
 * Initialize must supply the audio engine before the pointer first enters a label, because the
 * hover handler plays sound through it.
 */
using Godot;

public partial class Menu : Node2D
{
    [Signal] public delegate void StartGameEventHandler();

    /// <summary>
    /// Set only by Initialize, not in _Ready, so it is null until the owner calls Initialize.
    /// </summary>
    private AudioEngine _audioEngine;

    private AnimationPlayer _player;
    private Label _titleLabel;
    private Label _newGameLabel;
    private Label _creditsLabel;
    private Label _quitLabel;
    private Label _backLabel;

    public override void _Ready()
    {
        _player = GetNode<AnimationPlayer>("AnimationPlayer");
        _titleLabel = GetNode<Label>("Title");
        _newGameLabel = GetNode<Label>("NewGame");
        _creditsLabel = GetNode<Label>("Credits");
        _quitLabel = GetNode<Label>("Quit");
        _backLabel = GetNode<Label>("Back");

        // Each lambda captures its own label, so one pair of hover handlers serves all four
        // buttons.
        _newGameLabel.MouseEntered += () => onMouseEnter(_newGameLabel);
        _newGameLabel.MouseExited += () => onMouseExit(_newGameLabel);
        _newGameLabel.GuiInput += onNewGameClick;
        _creditsLabel.MouseEntered += () => onMouseEnter(_creditsLabel);
        _creditsLabel.MouseExited += () => onMouseExit(_creditsLabel);
        _creditsLabel.GuiInput += onCreditsClick;
        _quitLabel.MouseEntered += () => onMouseEnter(_quitLabel);
        _quitLabel.MouseExited += () => onMouseExit(_quitLabel);
        _quitLabel.GuiInput += onQuitClick;
        _backLabel.MouseEntered += () => onMouseEnter(_backLabel);
        _backLabel.MouseExited += () => onMouseExit(_backLabel);
        _backLabel.GuiInput += onBackClick;
    }

    public void Initialize(AudioEngine audioEngine)
    {
        _audioEngine = audioEngine;
    }

    /// <summary>
    /// White marks the hovered label, and onMouseExit puts back the grey #b0b0b0, so the two
    /// colours must stay in step with the label's normal look.
    /// </summary>
    private void onMouseEnter(Label label)
    {
        _audioEngine.PlaySound(AudioEngine.Sound.Hover);
        label.AddThemeColorOverride("font_color", new Color("#ffffff"));
    }

    private void onMouseExit(Label label)
    {
        label.AddThemeColorOverride("font_color", new Color("#b0b0b0"));
    }

    private void onNewGameClick(InputEvent e)
    {
        // The pattern matches a press of any mouse button, including wheel steps, and not its
        // release, so one click fires the action once.
        if (e is InputEventMouseButton { Pressed: true }) EmitSignal(SignalName.StartGame);
    }

    private void onCreditsClick(InputEvent e)
    {
        if (e is InputEventMouseButton { Pressed: true }) playCredits();
    }

    private void onQuitClick(InputEvent e)
    {
        if (e is InputEventMouseButton { Pressed: true }) GetTree().Quit();
    }

    private void onBackClick(InputEvent e)
    {
        if (e is InputEventMouseButton { Pressed: true }) exitCredits();
    }

    /// <summary>
    /// Runs as async void because it is started from an input handler. The await pauses here until
    /// the AnimationPlayer reports a finished animation, and then the menu is restored.
    /// </summary>
    private async void playCredits()
    {
        _titleLabel.Visible = false;
        _newGameLabel.Visible = false;
        _creditsLabel.Visible = false;
        _quitLabel.Visible = false;
        _backLabel.Visible = true;
        _player.Play("scrollUp");
        await ToSignal(_player, AnimationMixer.SignalName.AnimationFinished);
        exitCredits();
    }

    private void exitCredits()
    {
        _titleLabel.Visible = true;
        _newGameLabel.Visible = true;
        _creditsLabel.Visible = true;
        _quitLabel.Visible = true;
        _backLabel.Visible = false;
        // "RESET" puts back what "scrollUp" animated, so the credits start from their first
        // position next time.
        _player.Play("RESET");
    }
}

namespace AnimationOrTween
{
    /// <summary>
    /// Trigger condition -- when it should play the animation.
    /// </summary>

    public enum Trigger
    {
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    }

    /// <summary>
    /// Direction that the tween should play on.
    /// </summary>

    public enum Direction
    {
        /// <summary>
        /// Reverse and Forward carry -1 and +1, so the sign gives the play direction. Toggle is 0.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    /// <summary>
    /// Whether or not the gameObject should be disabled after the tween finishes.
    /// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// The signs match Direction: -1 disables after Reverse, 1 after Forward, and 0 keeps the
        /// object enabled.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }

    /// <summary>
    /// What to do on tween's Start.
    /// </summary>

    public enum EnableCondition
    {
        DoNothing = 0,
        EnableThenPlay = 1,
        IgnoreDisabledState = 2,
    }
}

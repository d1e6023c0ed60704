using System;
using Godot;
using Atomcraft;

public partial class AchievementPopUp : Control
{
    private float displayTime = 6f;
    public TextureRect TextureRect;
    public LocalizedLabel AchievementUnlocked;
    public LocalizedLabel Description;

    private float timer;
    private bool isShowing;

    private static readonly Vector2 HiddenPosition = new Vector2(1296, 901);
    private static readonly Vector2 VisiblePosition = new Vector2(1296, 781);

    /// <summary>
    /// Must run before any Show or Process call, since the labels and texture rect are only fetched
    /// here.
    /// </summary>
    public AchievementPopUp Init()
    {
        TextureRect = GetNode<TextureRect>("TextureRect");
        AchievementUnlocked = GetNode<LocalizedLabel>("AchievementUnlocked").Init("ACHIEVEMENT_UNLOCKED");
        Description = GetNode<LocalizedLabel>("Description").Init("");

        return this;
    }


    public void OnLocalizationChanged()
    {
        AchievementUnlocked.Text = Tr("ACHIEVEMENT_UNLOCKED");
        Description.Text = Tr("ACHIEVEMENT_UNLOCKED");
    }

    public void ShowPopUpForDiscoveringElement(short materialTypeId)
    {
        isShowing = true;
        timer = 0;
        Visible = true;
        // Restarting from the hidden position replays the slide-in even if a popup is already
        // showing.
        Position = HiddenPosition;

        AchievementUnlocked.Text = Tr("ELEMENT_DISCOVERED");
        TextureRect.Texture = Elements.GetElementIcon(materialTypeId);
        // Round-trips through the atomic number table; throws if the material name is not a key in
        // ElementNameToAtomicNumber.
        int atomicNumber = Atoms.ElementNameToAtomicNumber[Utils.ToMaterial(materialTypeId).Name];
        string elementName = Atoms.AtomicNumberToElementName[atomicNumber];
        Description.Text = Tr(Utils.ToMaterial(elementName).GetLocalizedNameWithBackup());
    }

    public void ShowPopUp(AchievementType achievementType)
    {
        isShowing = true;
        timer = 0;
        Visible = true;
        Position = HiddenPosition;

        TextureRect.Texture = achievementType.Medal_On;
        AchievementUnlocked.Text = Tr("ACHIEVEMENT_UNLOCKED");
        Description.Text = Tr(achievementType.LocId);
    }

    public void Process(float delta)
    {
        if (isShowing)
        {
            timer += delta;
            // Moves a tenth of the remaining distance each call, so the slide eases out and
            // depends on call rate, not delta.
            Position = Position.Lerp(VisiblePosition, 0.1f);

            // Sine argument completes 10 full cycles over displayTime, so with 6 seconds the
            // colour pulses white-yellow-white every 0.6 seconds; t stays within 0 to 1.
            float t = (float)(Math.Sin(timer * 10f * 2f * Math.PI / displayTime) * 0.5f) + 0.5f;
            Color newColor = Colors.White.Lerp(Colors.Yellow, t);

            Modulate = newColor;

            if (timer >= displayTime) HidePopUp();
        }
    }

    public void HidePopUp()
    {
        isShowing = false;
        Visible = false;
        Position = HiddenPosition;
    }
}

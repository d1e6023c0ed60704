/*
 * Single status page that shows a translated loading or connection message. Other code updates it
 * through the static SetStatus.
 */
using Godot;

public partial class SessionStatusScreen : UIPage {
	public override PageId ID { get; } = PageId.SessionStatusScreen;
	static SessionStatusScreen Instance;
	static Label Label;

	public const string LOC_ID_SESSION_STATUS_LOADING = "SESSION_STATUS_LOADING";
	public const string LOC_ID_SESSION_STATUS_CONNECTING_TO_LOBBY = "SESSION_STATUS_CONNECTING_TO_LOBBY";
	public const string LOC_ID_SESSION_STATUS_JOINING_GAME = "SESSION_STATUS_JOINING_GAME";
    
    /// <summary>
    /// Only the first call registers the instance. A second call logs an error and returns null.
    /// </summary>
    public override UIPage Init() {
        if (Instance == null) {
            Instance = this;
        } else {
            GD.PrintErr("SessionStatusScreen already initialized!");
            return null;
        }

    	Label = GetNode<Label>("Label");
    	Label.Text = Tr(LOC_ID_SESSION_STATUS_LOADING);
		return this;
    }

    /// <summary>
    /// Works only after Init, because Instance and Label are assigned there.
    /// </summary>
    public static void SetStatus(string locId) {
        Label.Text = Instance.Tr(locId);
    }

	public override void OnOpen() {}
	public override void OnClose() {}

    public override void Process(float delta) {}

    /// <summary>
    /// Restores the loading text rather than re-translating the last status that was set.
    /// </summary>
    public override void OnLocalizationChanged() {
    	Label.Text = Tr(LOC_ID_SESSION_STATUS_LOADING);
    }
}

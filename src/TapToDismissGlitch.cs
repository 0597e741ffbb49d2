/*
 * Shows a popup at the grid's center node with one of three localized text sets, chosen at random
 * in Begin, and hides it in End.
 */
using UnityEngine;

public class TapToDismissGlitch : Glitch {
    [SerializeField]
    private TapToDismissPopup popup;

    protected override void Awake() {
        Type = GlitchType.TapToDismiss;
        base.Awake();
    }

    public override void Begin() {
        base.Begin();

        // Range(0, 3) yields 0, 1 or 2, so the default case is never taken; each case reads title,
        // subtitle, accept and decline strings from its own key set.
        switch (UnityEngine.Random.Range(0, 3)) {
            case 0:
                popup.Show(WorldManager.Instance.CenterNode.Position, Localization.Get("ttd_update_title"), Localization.Get("ttd_update_subtitle"), Localization.Get("ttd_update_accept"), Localization.Get("ttd_update_decline"));
                break;
            case 1:
                popup.Show(WorldManager.Instance.CenterNode.Position, Localization.Get("ttd_sticky_title"), Localization.Get("ttd_sticky_subtitle"), Localization.Get("ttd_sticky_accept"), Localization.Get("ttd_sticky_decline"));
                break;
            case 2:
                popup.Show(WorldManager.Instance.CenterNode.Position, Localization.Get("ttd_license_title"), Localization.Get("ttd_license_subtitle"), Localization.Get("ttd_license_accept"), Localization.Get("ttd_license_decline"));
                break;
            default:
                break;
        }
    }

    public override void End() {
        popup.Hide();
        base.End();
    }
}

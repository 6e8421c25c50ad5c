// Stand-in for the iOS haptic feedback plug-in (a device): it prints the feedback asked for.
using UnityEngine.StandIn;

public class iOSHapticFeedback
{
    public enum iOSFeedbackType { SelectionChange, Success, Warning, Failure, ImpactLight, ImpactMedium, ImpactHeavy }

    static iOSHapticFeedback _instance;
    public static iOSHapticFeedback Instance => _instance ?? (_instance = new iOSHapticFeedback());

    public void Trigger(iOSFeedbackType type) { Engine.Print("Haptic: " + type); }
}

using UnityEngine;

/// <summary>
/// Decides how many items the user may select from the subscription and reports the result through
/// SubscriptionChecked.
/// </summary>
public class SubscriptionManager : Singleton<SubscriptionManager>
{
    [SerializeField] public int MaxSelectedItems = 12;
    public Subscription SubscriptionDetail;
    public int SelectedItemsCount;
    public event System.Action<bool, string> SubscriptionChecked;

    public void CheckSubscription(Subscription subscription, string nickname)
    {
        SubscriptionDetail = subscription;
        // A null subscription locks selection (limit 0) and skips the profile picture load.
        if (SubscriptionDetail == null)
        {
            MaxSelectedItems = 0;
            SubscriptionChecked?.Invoke(false, nickname); // Call event with false
            return;
        }
        FindObjectOfType<HeaderPannel>().LoadProfilePic(subscription.user_id); // Load profile picture
        // Only a "silver" plan whose status is exactly "active" unlocks selection; the string
        // comparisons are case-sensitive.
        if (SubscriptionDetail.subscription_name == "silver")
        {
            if (SubscriptionDetail.subscription_status == "active")
            {
                MaxSelectedItems = 12; // Enable selection if the subscription is silver and active
                SubscriptionChecked?.Invoke(true, nickname); // Call event with true
            }
            else
            {
                MaxSelectedItems = 0; // Disable selection if the subscription is silver but not active
                SubscriptionChecked?.Invoke(false, nickname); // Call event with false
            }
        }
        else
        {
            MaxSelectedItems = 0; // Disable selection if the subscription is not silver
            SubscriptionChecked?.Invoke(false, nickname); // Call event with false
        }
    }




}

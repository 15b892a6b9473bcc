/*
 * Serializable record of a user's subscription name and status.
 */
using System;

[Serializable]
public class Subscription
{
    public string user_id;
    public string subscription_name;
    public string subscription_status;
}

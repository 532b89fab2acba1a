namespace MelneBex.PELTERIA.Shared
{
    /// <summary>Called by Actions when the sync engine reports the status of a sync.</summary>
    public delegate void DelegateUpdateSyncStatus(UIMessage uiMessage);

    /// <summary>Called by Actions when a sync has finished (or failed, or the connection was lost).</summary>
    public delegate void DelegateUpdateSyncFinished(UIMessage uiMessage);

    /// <summary>Called by Actions when a review has finished.</summary>
    public delegate void DelegateUpdateReviewFinished(UIMessage uiMessage);
}

/*
 * Adds a parameterless Refreshed event to ViewRefresherBase for subscribers.
 */
using System;

internal sealed class ViewRefresher : ViewRefresherBase
{
    public event Action Refreshed;
}

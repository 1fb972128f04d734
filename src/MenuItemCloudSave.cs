/*
 * Holds the cloud save record and the name and device labels for one cloud save list entry.
 */
using System;
using UnityEngine;

public class MenuItemCloudSave : MenuItemBase
{
    [NonSerialized]
    public AppCloudSave.BBCloudSaveFile bbCloudItem;

    public UILabel LabelName;
    public UILabel LabelDevice;
}

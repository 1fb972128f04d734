/*
 * Menu row that forwards its click to its owning screen, passing itself.
 */
using UnityEngine;

public class MenuItemBase : MonoBehaviour
{
    public UILabel Name;
    public UISprite Icon;

    public AppBase AppParent;

    public virtual void Clicked ()
    {
        AppParent.Clicked(this);
    }
}

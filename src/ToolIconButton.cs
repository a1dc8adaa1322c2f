using UnityEngine.UI;

/// <summary>
/// A choice icon in a tool bar; while locked its toggle cannot be chosen.
/// </summary>
public class ToolIconButton : BaseTool
{
    protected override void SetLocked(bool locked)
    {
        base.SetLocked(locked);
        var toggle = GetComponent<Toggle>();
        if (toggle)
        {
            toggle.interactable = !locked;
        }
    }
}

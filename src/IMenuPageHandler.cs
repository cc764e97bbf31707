/*
 * A menu page that can be shown, closed, and give its MonoBehaviour.
 */
using UnityEngine;

public interface IMenuPageHandler
{
    void _show();
    void _close();
    MonoBehaviour GetMono();
}

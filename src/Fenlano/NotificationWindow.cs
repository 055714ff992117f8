/*
 * Window type that adds nothing of its own to UIWindowBubble.
 */
using UnityEngine;

namespace Fenlano
{
    public class NotificationWindow : UIWindowBubble
    {

    }
}

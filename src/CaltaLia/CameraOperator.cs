/*
 * Declares two alignment enums whose -1, 0 and 1 values give the sign of each side.
 */
using UnityEngine;

namespace CaltaLia
{
    public enum HorizontalAlign
    {
        Left=-1,
        Center=0,
        Right=1
    }

    public enum VerticalAlign
    {
        Top=1,
        Center=0,
        Bottom=-1
    }
}

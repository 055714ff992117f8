/*
 * Declares one query that reports whether the button is pressed.
 */
namespace CaltaLia
{
    public interface DPadButton
    {
        bool IsPressed();
    }
}

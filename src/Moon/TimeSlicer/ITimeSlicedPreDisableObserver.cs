/*
 * Contract with a single callback to run before a time-sliced disable.
 */
namespace Moon.TimeSlicer
{
    public interface ITimeSlicedPreDisableObserver
    {
        void OnPreTimeSlicedDisable();
    }
}

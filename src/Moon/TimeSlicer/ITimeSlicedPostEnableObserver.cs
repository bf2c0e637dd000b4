/*
 * Contract with a single callback to run after a time-sliced enable.
 */
namespace Moon.TimeSlicer
{
    public interface ITimeSlicedPostEnableObserver
    {
        void OnPostTimeSlicedEnable();
    }
}

namespace Moon
{
    public static class IMath
    {
        /// <summary>
        /// The exponent of the smallest power of two at or above n: 0 and 1 give 0, 5 gives 3.
        /// </summary>
        public static int NextPowerOfTwoExp(int n)
        {
            var exponent = 0;
            while ((1 << exponent) < n)
            {
                ++exponent;
            }
            return exponent;
        }
    }
}

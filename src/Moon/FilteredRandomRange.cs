/*
 * Supplies random integers in a range that never match any of the last few results, drawing from
 * an IRng such as the linear congruential LehmerRng. FilteredRandomRange keeps the current value
 * in slot 0 of its history and earlier ones after it. It shifts them before each draw and redraws
 * until the candidate differs from all of them.
 */
using UnityEngine;

namespace Moon {

    public class LehmerRng : IRng {
        private uint m_x;

        public uint GetNext() {
            // Keeps only the low 31 bits, so the state stays within 0 to int.MaxValue.
            m_x = 1103515245U * m_x + 12345U & int.MaxValue;
            return m_x;
        }

        public float GetNextFloat() {
            return (float)GetNext() / int.MaxValue;
        }

        public uint GetInRange(uint min, uint max) {
            return (uint)(GetNextFloat() * (max - min) + min);
        }

        public float GetFloatInRange(float min, float max) {
            return GetNextFloat() * (max - min) + min;
        }
    }

    public class FilteredRandomRange {

        private uint m_min = 0U;
        private uint m_max = 10U;
        private uint m_repeatingRunLength = 3U;
        private IRng m_rng;
        private uint[] m_history;

        public FilteredRandomRange(IRng rng) {
            m_rng = rng;
            // One slot for the current value plus one per earlier value that must not repeat.
            m_history = new uint[m_repeatingRunLength + 1];
        }

        public void SetMin(uint min) {
            m_min = min;
        }

        public void SetMax(uint max) {
            m_max = max;
        }
        public void SetRepeatingRunLength(uint value) {
            m_repeatingRunLength = value;
            System.Array.Resize(ref m_history, (int)value + 1);
        }

        public uint GetNext(bool shiftHistory = true) {
            // Passing false redraws the current value without pushing it into the history.
            // Example: with run length 3, history [5,2,7,1] shifts to [5,5,2,7], so the new value
            // must differ from 5, 2 and 7.
            if (shiftHistory) {
                ShiftHistory();
            }
            uint next = m_rng.GetInRange(m_min, m_max);
            bool repeated = true;
            while (repeated) {
                repeated = false;
                for (int i = 0; i < m_repeatingRunLength; i++) {
                    if (GetHistory(i) == next) {
                        next = m_rng.GetInRange(m_min, m_max);
                        repeated = true;
                        break;
                    }
                }
            }
            m_history[0] = next;
            return next;
        }

        private void ShiftHistory() {
            for (int i = (int)m_repeatingRunLength; i > 0; i--) {
                m_history[i] = m_history[i - 1];
            }
            m_history[0] = GetCurrent();
        }

        private uint GetCurrent() {
            return m_history[0];
        }

        private uint GetHistory(int index) {
            return m_history[index + 1];
        }
    }

}

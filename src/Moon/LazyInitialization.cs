/*
 * Caches the initializer's result on the first Value read; a null result is retried on the next
 * read, and Refresh recomputes at once.
 */
using System;

namespace Moon {
    public class LazyInitialization<T> where T : class {
        private T m_value;
        private readonly Func<T> m_initializer;

        public LazyInitialization(Func<T> initializer) {
            m_initializer = initializer;
        }

        public T Value => m_value ?? (m_value = m_initializer());

        public void Refresh() => m_value = m_initializer();
    }
}

using System;
using System.Windows;
using System.Windows.Input;

namespace ReflectionStudio.Classes
{
    /// <summary>
    /// Shows the wait cursor on the owner for the length of a using block.
    /// </summary>
    public class LongOperation : IDisposable
    {
        private readonly FrameworkElement owner;
        private readonly Cursor previous;

        public LongOperation(FrameworkElement owner, string message)
        {
            this.owner = owner;
            previous = owner.Cursor;
            owner.Cursor = Cursors.Wait;
        }

        public void Dispose()
        {
            owner.Cursor = previous;
        }
    }
}

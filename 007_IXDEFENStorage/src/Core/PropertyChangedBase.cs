/*
 * Base for storage objects that announce property changes. Setters must run on the VDS queue,
 * while the PropertyChanged event is raised through the original queue. The two queues are fixed
 * at construction.
 */
using IXDEFEN.Core;
using IXDEFEN.Storage.Queues;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IXDEFEN.Storage.Core
{
    public abstract class PropertyChangedBase : Disposable, INotifyPropertyChanged
    {
        private readonly IQueue _originalQueue;
        private readonly IQueue _vdsQueue;

        internal PropertyChangedBase(IQueue originalQueue, IQueue vdsQueue)
        {
            _originalQueue = originalQueue;
            _vdsQueue = vdsQueue;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Returns false and raises nothing when the new value equals the old one under the default
        /// comparer. Otherwise it stores the value and returns true.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            _vdsQueue.VerifyIsInQueue();

            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;

            var handler = PropertyChanged;
            if (handler != null)
            {
                // The handler snapshot taken above is passed to the original queue's InvokeAsync.
                // Subscribers are therefore reached there rather than on the VDS queue that ran
                // the setter.
                _originalQueue.InvokeAsync(() => handler.Invoke(this, new PropertyChangedEventArgs(propertyName)));
            }
            
            return true;
        }
    }
}

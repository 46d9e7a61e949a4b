/*
 * Executing publishes a message, either a fresh TMessage or one from the factory, through the
 * IEventAggregator resolved from IoC at that moment.
 */
using System;
using Caliburn.Micro;

namespace IXDEFEN.RocketApp.Commands
{
    public class MessageCommand<TMessage>
        : DelegateCommand<TMessage>
        where TMessage : new()
    {
        public MessageCommand()
            : base(() => IoC.Get<IEventAggregator>().PublishOnCurrentThreadAsync(new TMessage()))
        { }

        public MessageCommand(Func<TMessage> messageFactory)
            : base(() => IoC.Get<IEventAggregator>().PublishOnCurrentThreadAsync(messageFactory()))
        { }
    }
}

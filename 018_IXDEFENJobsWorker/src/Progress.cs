/*
 * Adapts a RemainingTimeEstimate to the IProgress a job sees, adding the latest payload;
 * WorkerPipeline subscribes to Updated and sends a progress frame built from these properties.
 */
using System;
using Google.Protobuf;
using IXDEFEN.Estimates;
using IXDEFEN.Jobs.Framework;

namespace IXDEFEN.Jobs.Worker;

internal class Progress : IProgress
{
    RemainingTimeEstimate _remainingTimeEstimate = new RemainingTimeEstimate();

    internal event EventHandler Updated
    {
        add => _remainingTimeEstimate.Updated += value;
        remove => _remainingTimeEstimate.Updated -= value;
    }

    public IMessage Payload { get; private set; }
    /// <summary>
    /// A direct cast, so the two enums must keep matching numeric values.
    /// </summary>
    public ProgressMessage.Types.State State => (ProgressMessage.Types.State)_remainingTimeEstimate.State;

    public void Update(double completedWork, double totalWork, IMessage payload)
    {
        // Payload is stored before the estimate changes, so by the time the estimate reflects this
        // call, Payload already matches it.
        Payload = payload;
        _remainingTimeEstimate.Update(completedWork, totalWork);
    }

    public double NormalizedPercent => _remainingTimeEstimate.NormalizedPercent;

    public double CompletedWork => _remainingTimeEstimate.CompletedWork;

    public double TotalWork => _remainingTimeEstimate.TotalWork;

    public TimeSpan ElapsedTime => _remainingTimeEstimate.ElapsedTime;

    public TimeSpan? EstimatedTimeRemaining => _remainingTimeEstimate.Current;

    public void Start()
    {
        _remainingTimeEstimate.Start();
    }

    public void Complete()
    {
        _remainingTimeEstimate.Complete();
    }
}

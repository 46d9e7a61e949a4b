/*
 * Read-only job progress view: state, normalized percent, completed and total work, elapsed and
 * remaining time.
 */
using System;
using static IXDEFEN.Jobs.Framework.ProgressMessage.Types;

namespace IXDEFEN.Jobs.Client
{
   public interface IProgress
   {
      State State { get; }
      double NormalizedPercent { get; }
      double CompletedWork { get; }
      double TotalWork { get; }
      TimeSpan ElapsedTime { get; }
      TimeSpan? EstimatedTimeRemaining { get; }
   }
}

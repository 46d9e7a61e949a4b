/*
 * Mutable IProgress implementation: code outside this assembly sees only getters, while code
 * inside fills each value through the internal setters.
 */
using System;
using static IXDEFEN.Jobs.Framework.ProgressMessage.Types;

namespace IXDEFEN.Jobs.Client
{
   internal class Progress : IProgress
   {
      #region properties

      public State State { get; internal set; }
      public double NormalizedPercent { get; internal set; }
      public double CompletedWork { get; internal set; }
      public double TotalWork { get; internal set; }
      public TimeSpan ElapsedTime { get; internal set; }
      public TimeSpan? EstimatedTimeRemaining { get; internal set; }

      #endregion
   }
}

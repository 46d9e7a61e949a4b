/*
 * Defines the three estimate states by value, each with Description text for display.
 */
using System.ComponentModel;

namespace IXDEFEN.Estimates
{
    public enum EstimateState
    {
        [Description(@"Not Started. Ready to run.")]
        NotStarted = 0,

        /// <summary>
        /// Unknown shares NotStarted's value zero, so both names compare equal.
        /// </summary>
        Unknown = NotStarted,

        [Description(@"Running. Estimating.")]
        Active = 1,

        [Description(@"Job Finished. Estimate Completed.")]
        Completed = 2,
    }
}

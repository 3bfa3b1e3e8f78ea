/*
 * Describes one migration step: its 1-based position, the total step count and the migration name.
 */
using System;

namespace Fennotor.WorkPlan.Data
{
    public class DatabaseUpdateProgressEventArgs : EventArgs
    {
        public int TotalSteps { get; set; }

        public int CurrentStep { get; set; }

        public string Description { get; set; }
    }
}

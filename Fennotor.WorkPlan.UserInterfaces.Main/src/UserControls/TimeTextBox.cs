using System.ComponentModel;
using System.Windows.Forms;
using Fennotor.Common.Utils;

namespace Fennotor.WorkPlan.UserInterfaces.Main.UserControls
{
    class TimeTextBox : TextBox
    {
        #region [=== Properties ===]

        /// <summary>
        /// Get and sets the value from the Text property as DateTime
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.DateTime Time
        {
            get
            {
                // Parsing goes entirely through TimeUtils, so what an empty or badly formed Text
                // gives back depends on it.
                return TimeUtils.TextToTime(Text);
            }
            set
            {
                Text = TimeUtils.TimeToText(value);
            }
        }
        #endregion [==========]

        #region [=== Public Methods ===]
        /// <summary>
        /// Indicates if a time has been entered
        /// </summary>
        /// <returns>True if Text is not empty</returns>
        public bool IsValid()
        {
            // Counts only non-empty text, not whether it parses as a time.
            return Text.Length > 0;
        }
        #endregion

        #region [=== Overriden Methods ===]
        protected override void OnValidated(System.EventArgs e)
        {
            // Empty text is left alone, so the box can stay blank.
            if (Text.Length > 0)
            {
                // Reading and writing Time back rewrites Text in the form TimeUtils produces, for
                // example turning typed text into its normalised time string.
                Time = Time;//Set to the next valid
            }

            base.OnValidated(e);
        }
        #endregion
    }
}

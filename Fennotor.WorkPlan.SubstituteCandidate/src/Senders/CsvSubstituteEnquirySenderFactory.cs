/*
 * Registered export option with the description "CSV"; each CreateSender call asks the
 * SimpleInjector container for a CsvSubstituteEnquirySender, so the container supplies its page
 * and settings repository.
 */
using SimpleInjector;

namespace Fennotor.WorkPlan.SubstituteCandidate.Senders
{
    public class CsvSubstituteEnquirySenderFactory : ISubstituteEnquirySenderFactory
    {
        private readonly Container container;

        public string Description => "CSV";

        public CsvSubstituteEnquirySenderFactory(Container container)
        {
            this.container = container;
        }

        public ISubstituteEnquirySender CreateSender()
        {
            return this.container.GetInstance<CsvSubstituteEnquirySender>();
        }
    }
}

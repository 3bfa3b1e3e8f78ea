/*
 * Contracts for exporting substitute enquiries: a described factory creates a sender that takes a
 * batch of enquiry models, and a sender may also offer a WPF configuration page, configuration
 * object and validity flag.
 */
using System.Collections.Generic;
using System.Windows;
using Fennotor.WorkPlan.SubstituteCandidate.Models;

namespace Fennotor.WorkPlan.SubstituteCandidate
{
    public interface ISubstituteEnquirySenderFactory
    {
        string Description { get; }

        ISubstituteEnquirySender CreateSender();
    }

    public interface ISubstituteEnquirySenderConfiguartionUI
    {
        UIElement ConfigurationPage { get; }

        object Configuration { get; }

        bool IsConfigurationValid { get; }
    }

    public interface ISubstituteEnquirySender
    {
        void Send(IEnumerable<SubstituteEnquiryModel> enquiries);
    }
}

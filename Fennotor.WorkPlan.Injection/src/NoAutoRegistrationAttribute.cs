/*
 * Marker attribute with no members; only its presence is meaningful.
 */
using System;

namespace Fennotor.WorkPlan.Injection
{
    public class NoAutoRegistrationAttribute : Attribute
    {
    }
}

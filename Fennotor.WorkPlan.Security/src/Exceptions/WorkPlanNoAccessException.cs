/*
 * Declares a serializable exception with the standard message, inner-exception and deserialization
 * constructors, adding no data or behaviour of its own.
 */
using System;

namespace Fennotor.WorkPlan.Security.Exceptions
{
    [Serializable]
	public class WorkPlanNoAccessException : Exception
    {
        public WorkPlanNoAccessException() { }
		public WorkPlanNoAccessException(string message) : base(message) { }
		public WorkPlanNoAccessException(string message, Exception inner) : base(message, inner) { }
		/// <summary>
		/// The runtime calls this when deserializing the exception.
		/// </summary>
		protected WorkPlanNoAccessException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	}
}

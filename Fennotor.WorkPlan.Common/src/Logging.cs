/*
 * Contracts for reporting errors, recording user actions by description, and handling an error
 * message together with its exception.
 */
using System;

namespace Fennotor.WorkPlan
{
    public interface IErrorLogger
    {
        void Error(string message, string details);
    }

    public interface IUserAction
    {
        string Description { get; }
    }

    public interface IUserActionLogger
    {
        void UserAction(IUserAction userAction);
    }

    public interface IErrorHandler
    {
        void Handle(string errorMessage, Exception exception);
    }
}

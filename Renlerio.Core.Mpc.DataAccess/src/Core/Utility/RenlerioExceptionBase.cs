using System;
using Renlerio.Core.Utility.Diagnostics;

namespace Renlerio.Core.Utility
{
   /// <summary>
   /// Abstract root of this library's exceptions. It derives from ApplicationException, so a
   /// handler for either type also catches every notify exception below.
   /// </summary>
   public abstract class RenlerioExceptionBase : ApplicationException
   {
      protected RenlerioExceptionBase()
      {
      }

      protected RenlerioExceptionBase(string message) : base(message)
      {

      }

      protected RenlerioExceptionBase(string message, Exception innerException) : base(message, innerException)
      {

      }
   }

   /// <summary>
   /// A generic exception flagging this exception as one to be brought to the attention of the user.  Exceptions that the respective GUI client or integrator should wish to bubble up to the user
   /// should extend from this exception.
   /// </summary>
   public class UserNotifyException : RenlerioExceptionBase
   {
      public UserNotifyException()
      {

      }

      public UserNotifyException(string message) : base(message)
      {

      }

      public UserNotifyException(string message, Exception innerException) : base(message, innerException)
      {

      }

   }

   /// <summary>
   /// A generic exception flagging this exception as one to be brought to the attention of the integrator.  Exceptions that the integration client should wish to bubble up
   /// to the user should extend from this exception.
   /// </summary>
   public class IntegratorUserNotifyException : UserNotifyException
   {
      /// <summary>
      /// This derives from UserNotifyException, so a catch for UserNotifyException also takes
      /// these. A handler that must tell the two apart has to catch this type first.
      /// </summary>
      public IntegratorUserNotifyException()
      {

      }

      public IntegratorUserNotifyException(string message) : base(message)
      {

      }

      public IntegratorUserNotifyException(string message, Exception innerException) : base(message, innerException)
      {

      }

   }
}

/*
 * WCF service contract for signing in and out. GetAuthorizationToken returns a string token, and
 * the other operations take a token as a parameter.
 */
using System.ServiceModel;

using EltaTo.IWS.Common.Database.Data;

namespace EltaTo.IWS.Common.WCF.Contracts
{
   [ServiceContract (Namespace = "http://www.alvotor.com/draderex/2012/08")]
   public interface ISignInContract
   {
      [OperationContract]
      string GetAuthorizationToken ();

      /// <summary>
      /// The bool result comes back together with employee and customer records through out
      /// parameters.
      /// </summary>
      [OperationContract]
      bool SignIn (
         out EmployeeRecord employee,
         out CustomerRecord customer,
         string userId,
         string token, string hash);

      [OperationContract]
      void ChangePassword (
         string token,
         string userId,
         string password);

      [OperationContract]
      void SignOut (string token);
   }
}

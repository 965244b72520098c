/*
 * WCF service contract for the change log: fetch one record by id, list a filtered page of
 * records, or delete records between two dates. All three operations take the token as their first
 * argument.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;

using EltaTo.IWS.Common.Database.Data;
using EltaTo.IWS.Common.Database.FilterParameters;

namespace EltaTo.IWS.Common.WCF.Contracts
{
   /// <summary>
   /// Change log is where we record all changes done to the database. 
   /// </summary>
   [ServiceContract (Namespace = "http://www.alvotor.com/draderex/2012/08")]
   public interface IChangeLogContract
   {
      [OperationContract]
      ChangeLogRecord ChangeLog_Fetch (
         string token,
         long id);

      /// <summary>
      /// The index and count parameters pick the page, and the total comes back through an out
      /// parameter alongside the list.
      /// </summary>
      [OperationContract]
      List <ChangeLogRecord> ChangeLog_List (
         string token,
         int index, int count, out int total,
         ChangeLogFilterParameters filterParams);

      [OperationContract]
      void ChangeLog_Delete (
         string token,
         DateTime startDate, DateTime endDate);
   }
}

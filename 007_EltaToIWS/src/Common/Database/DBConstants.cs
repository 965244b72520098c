/*
 * Shared limits and database names. MAXCOUNT caps the LIMIT that TableSQLTool_Employee.Select_List
 * writes.
 */
using System;

namespace EltaTo.IWS.Common.Database
{

    public static class DBConstants
    {

        public static int MAXCOUNT = 100;

        public static int MAX_IDENTIFY_COUNT = 10;

        public static int DEFAULT_IDENTIFY_COUNT = 10;

        public const String DBASE_NAME_LICENSE = "dbIWSLicensing";
        public const String DBASE_NAME_VIDEOMETADATA = "dbIWSVideoMetadata";

        public const int MAX_VERIFY_LEVEL = 1000;

    }

}

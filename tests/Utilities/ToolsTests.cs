using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq.Dynamic;
using System.Reflection;
using Alvotor.Utilities;
using Alvotor.Utilities.Comparers;
using Alvotor.Utilities.Database.SQL;
using Alvotor.Utilities.Observables;
using Xunit;

namespace DRADEREX.Tests.Utilities
{
    public class ToolsTests
    {
        // Job L5.8: fragments are parenthesised and joined by the operator of the later fragment.
        [Fact]
        public void WhereClauseJoinsFragments()
        {
            var where = new QueryTool_WhereClauseBuilder();
            Assert.Equal("", where.ToString());
            where.Add("a = 1", QueryTool_WhereClauseBuilder.Operator.NONE);
            where.Add("", QueryTool_WhereClauseBuilder.Operator.AND);
            where.Add("b = 2", QueryTool_WhereClauseBuilder.Operator.AND);
            where.Add("c = 3", QueryTool_WhereClauseBuilder.Operator.OR);
            Assert.Equal(" ( (a = 1) AND  (b = 2) OR  (c = 3) ) ", where.ToString());
            where.Clear();
            Assert.Equal("", where.ToString());
        }

        // Job L5.9: the ORDER BY list is comma separated, each entry with its direction.
        [Fact]
        public void OrderByClauseListsColumns()
        {
            var order = new QueryTool_OrderByClauseBuilder();
            Assert.Equal("", order.ToString());
            order.Add("\"colName\"", QueryTool_OrderByClauseBuilder.Operator.ASC);
            order.Add(null, QueryTool_OrderByClauseBuilder.Operator.ASC);
            order.Add("\"colId\"", QueryTool_OrderByClauseBuilder.Operator.DESC);
            Assert.Equal(" \"colName\" ASC, \"colId\" DESC ", order.ToString());
        }

        // 007's given SQL (job L7.6) puts these literals straight into its text.
        [Fact]
        public void PostgreSqlLiteralsAreQuoted()
        {
            Assert.Equal("'%O''Brien'' OR ''1''=''1%'", PostgreSQLTool.FormatString("%O'Brien' OR '1'='1%"));
            Assert.Equal("NULL", PostgreSQLTool.FormatString(null));
            Assert.Equal("'0001-01-01 00:00:00.000000'", PostgreSQLTool.FormatDateTime(DateTime.MinValue));
            Assert.Equal("-5", PostgreSQLTool.FormatLong(-5));
            Assert.Equal("FALSE", PostgreSQLTool.FormatBoolean(false));
        }

        // Job L5.2: the assembly's attributes are read. (L5.3's page needs an entry assembly, which the test host lacks.)
        [Fact]
        public void AssemblyAttributes()
        {
            Assembly asm = typeof(object).Assembly;
            var tool = new AssemblyTool(asm);
            var company = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyCompanyAttribute));
            Assert.Equal(company.Company, tool.Company);
            Assert.NotEqual("", tool.Product + tool.Version);
        }

        // Job L5.6: drives compare by type and name, ignoring case unless told otherwise.
        [Fact]
        public void DriveInfoComparer()
        {
            var root = new DriveInfo(Path.GetPathRoot(Path.GetTempPath()));
            var comparer = new DriveInfo_EqualityComparer();
            Assert.True(comparer.Equals(root, new DriveInfo(root.Name)));
            Assert.Equal(comparer.GetHashCode(root), comparer.GetHashCode(new DriveInfo(root.Name)));
            Assert.False(comparer.Equals(root, null));
            Assert.True(comparer.Equals(null, null));
        }

        // Job L5.24: change notifications can be forced without changing the collection.
        [Fact]
        public void ObservableCollectionForcesNotifications()
        {
            var list = new ObservableCollectionEx<int> { 1, 2 };
            NotifyCollectionChangedAction? action = null;
            string property = null;
            list.CollectionChanged += (s, e) => action = e.Action;
            ((INotifyPropertyChanged)list).PropertyChanged += (s, e) => property = e.PropertyName;
            list.TriggerReset();
            Assert.Equal(NotifyCollectionChangedAction.Reset, action);
            list.TriggerPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            Assert.Equal("Item[]", property);
            Assert.Equal(2, list.Count);
        }

        class Row : DynamicClass
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        // Job L5.25: a dynamic class lists its public properties.
        [Fact]
        public void DynamicClassToString()
        {
            Assert.Equal("{Id=4, Name=}", new Row { Id = 4 }.ToString());
        }
    }
}

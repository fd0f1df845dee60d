// Plain stand-in for the host program that loads data collectors: only the types and members
// that the collector calls or overrides.
using System;
using System.Data;
using System.Drawing;

namespace Gurux.DataRefineryAddIn
{
    /// <summary>
    /// How the host shows a collector's values.
    /// </summary>
    public enum ShownValues
    {
        Discrete
    }

    /// <summary>
    /// Base of a data collector; the host calls its members.
    /// </summary>
    public abstract class GXDataCollector
    {
        private readonly GXDataSet m_data = new GXDataSet();

        /// <summary>
        /// The collected data.
        /// </summary>
        public GXDataSet Data
        {
            get { return m_data; }
        }

        public abstract string DateTimeFormat { get; }
        public abstract ShownValues DefaultValueType { get; }
        public abstract string DisplayUnit { get; }
        public abstract string TypeName { get; }
        public abstract string Description { get; }
        public abstract void InitializeDefault();
        public abstract void Updated(object changedObject);
        public abstract void AfterDeserialize();
        public abstract GXDataSet CollectData(bool force);
    }

    /// <summary>
    /// Collected data.
    /// </summary>
    public class GXDataSet : DataSet
    {
        /// <summary>
        /// The tables of the data set.
        /// </summary>
        public new GXDataTableCollection Tables
        {
            get { return new GXDataTableCollection(base.Tables); }
        }

        /// <summary>
        /// The rows added, changed or deleted since changes were last accepted.
        /// </summary>
        public new GXDataSet GetChanges()
        {
            return (GXDataSet)base.GetChanges();
        }
    }

    /// <summary>
    /// The tables of a GXDataSet.
    /// </summary>
    public class GXDataTableCollection
    {
        private readonly DataTableCollection m_tables;

        internal GXDataTableCollection(DataTableCollection tables)
        {
            m_tables = tables;
        }

        public GXDataTable this[int index]
        {
            get { return (GXDataTable)m_tables[index]; }
        }

        public void Add(GXDataTable table)
        {
            m_tables.Add(table);
        }
    }

    /// <summary>
    /// A table of collected data.
    /// </summary>
    public class GXDataTable : DataTable
    {
    }

    /// <summary>
    /// A column of collected data, with the color it is drawn in.
    /// </summary>
    public class GXDataColumn : DataColumn
    {
        public GXDataColumn()
        {
        }

        public GXDataColumn(string name, Type type) : base(name, type)
        {
        }

        public GXDataColumn(string name, Type type, Color color) : base(name, type)
        {
            Color = color;
        }

        public Color Color
        {
            get;
            set;
        }
    }
}

namespace IxneLia
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using Gurux.DataRefineryAddIn;
    using Gurux.SNMP;

    /// <summary>
    /// Data collector that reads each configured target once per collection over SNMP Get and
    /// stores the readings as one time-stamped row.
    /// </summary>
    public class GXSNMPCollector : GXDataCollector
    {
        public GXSNMPCollector()
        {
            // Overrides the attribute default of 1000; this value is what is passed as the wait
            // time to each SendSync call.
            WaitTime = 100000;
            Port = 161;
            HostName = "localhost";
            // Starts with a single uptime target so a new collector yields data without
            // configuration.
            Targets = new GXSNMPTarget[1];
            var target = new GXSNMPTarget();
            target.OID = "1.3.6.1.2.1.1.3.0";
            target.Name = "Uptime";
            Targets[0] = target;
        }

        public override string DateTimeFormat
        {
            get
            {
                return string.Empty;
            }
        }

        public override ShownValues DefaultValueType
        {
            get { return ShownValues.Discrete; }
        }

        public override void InitializeDefault()
        {
            GXDataTable table = new GXDataTable();
            Data.Tables.Add(table);
            // Column 0 is always the time stamp; CollectData writes it by index.
            table.Columns.Add(new GXDataColumn("TimeStamp", typeof(DateTime)));
            foreach (GXSNMPTarget it in Targets)
            {
                // Targets sharing a name share one column, so only the first gets one.
                if (!table.Columns.Contains(it.Name))
                {
                    table.Columns.Add(new GXDataColumn(it.Name, typeof(string), it.Color));
                }
            }
        }

        /// <summary>
        /// Adds columns for targets that do not have one yet.
        /// </summary>
        public override void Updated(object changedObject)
        {
            // Assumes InitializeDefault has already added the table.
            GXDataTable table = Data.Tables[0];
            foreach (GXSNMPTarget it in Targets)
            {
                if (!table.Columns.Contains(it.Name))
                {
                    table.Columns.Add(new GXDataColumn(it.Name, typeof(string), it.Color));
                }
            }
        }

        public override void AfterDeserialize()
        {

        }

        /// <summary>
        /// The method is called when user asks data and presents it in form,
        /// write to file or write to database.
        /// </summary>
        public override GXDataSet CollectData(bool force)
        {
            GXSNMP snmp = null;
            GXSNMPPacket p = null;
            GXSNMPDataItem it = null;
            try
            {
                snmp = new GXSNMP();
                snmp.HostName = HostName;
                snmp.SNMPPort = Port;
                snmp.Open();
                p = new GXSNMPPacket();
                // One data item is reused for every target; its OID is swapped per request.
                it = new GXSNMPDataItem();
                p.DataItems.Add(it);
                GXDataTable table = Data.Tables[0];
                DataRow row = table.NewRow();
                foreach (GXSNMPTarget target in Targets)
                {
                    // Resetting the command and the items keeps each request a Get of a single OID,
                    // since the previous response leaves its own command and items in the packet.
                    p.Command = SnmpCommand.Get;
                    p.DataItems.Clear();
                    p.DataItems.Add(it);
                    it.OID = target.OID;
                    if (!snmp.SendSync(p, null, WaitTime))
                    {
                        throw new Exception("Timeout occurred.");
                    }
                    if (p.ErrorIndex != 0)
                    {
                        throw new Exception(p.ErrorStatusAsString);
                    }
                    foreach (GXSNMPDataItem o in p.DataItems)
                    {
                        // Column types are fixed from the first value seen, only while the table
                        // holds no rows.
                        if (table.Rows.Count == 0 && o.Data != null)
                        {
                            GXDataColumn col = (GXDataColumn)table.Columns[target.Name];
                            if (col.DataType == typeof(string))
                            {
                                // A column's type is replaced by removing it and adding it again,
                                // which moves it to the end of the column list.
                                table.Columns.Remove(col);
                                Type tp = null;
                                if (o.Type == SnmpType.TimeTicks)
                                {
                                    tp = typeof(TimeSpan);
                                }
                                else
                                {
                                    tp = o.Data.GetType();
                                }
                                table.Columns.Add(new GXDataColumn(target.Name, tp, col.Color));
                                // The earlier row was built against the old columns, so a fresh
                                // row is taken and given the values already set for earlier
                                // targets in this poll.
                                DataRow old = row;
                                row = table.NewRow();
                                row.ItemArray = old.ItemArray;
                            }
                        }
                        row[0] = DateTime.Now;
                        object v = o.Data;
                        if (o.Type == SnmpType.TimeTicks)
                        {
                            // Time ticks are hundredths of a second; integer division drops the
                            // remainder, e.g. 12345 ticks gives 123 seconds.
                            v = TimeSpan.FromSeconds(Convert.ToUInt32(o.Data) / 100);
                        }
                        row[target.Name] = v;
                    }
                }
                // One row per poll, holding every target's value.
                table.Rows.Add(row);
                return Data.GetChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The connection is closed and the native objects are released even when a request
                // times out or the device reports an error.
                if (snmp != null)
                {
                    snmp.Close();
                    snmp.Dispose();
                }
                if (p != null)
                {
                    p.Dispose();
                }
                if (it != null)
                {
                    it.Dispose();
                }
            }
        }

        /// <summary>
        /// User can define his own display unit here. If this is null
        /// column unit or user scaling is used in presentation.
        /// </summary>
        public override string DisplayUnit
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Name of the data collector.
        /// </summary>
        public override string TypeName
        {
            get
            {
                return "Fabrikam SNMP Collector";
            }
        }

        /// <summary>
        /// Data collector description.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Collector collects data from devices that support Simple Network Management Protocol (SNMP).";
            }
        }

        /// <summary>
        /// SNMP port number.
        /// </summary>
        [DefaultValue(161)]
        public int Port
        {
            get;
            set;
        }

        /// <summary>
        /// How Long data collector waits data.
        /// </summary>
        [DefaultValue(1000)]
        int WaitTime
        {
            get;
            set;
        }

        /// <summary>
        /// Target HostName.
        /// </summary>
        [DefaultValue("localhost")]
        public string HostName
        {
            get;
            set;
        }

        /// <summary>
        /// Target OIDs.
        /// </summary>
        [DefaultValue(new string[] { "1.3.6.1.2.1.1.3.0" })]
        public GXSNMPTarget[] Targets
        {
            get;
            set;
        }
    }
}

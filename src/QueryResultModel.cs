/*
 * Holds one query tab's state for data binding: the SQL text, the schema it runs against, the
 * result rows as a DataView and the images loaded from them. Only the Data and Images setters
 * raise PropertyChanged; Header, Sql and Schema change without notifying. Subscriptions use a
 * lock-free compare-and-swap loop, and RowCount derives a label from Data's count.
 */
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using DatabaseViewer.Core;


public sealed class QueryResultModel : INotifyPropertyChanged
{
    private PropertyChangedEventHandler PropertyChanged_subscribers;
    
    // Notify data bindings that different sets of data are available
    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler oldHandler, curHandler = PropertyChanged_subscribers;
            do
            {
                oldHandler = curHandler;

                // Combine builds a new delegate; CompareExchange installs it only if the field
                // still holds the list read above, otherwise the loop retries with the newer list
                // so a concurrent subscribe is not lost.
                PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)System.Delegate.Combine(oldHandler, value);

                curHandler = System.Threading.Interlocked.CompareExchange(ref PropertyChanged_subscribers, newHandler, oldHandler);
            }
            while (curHandler != oldHandler);
        }
        remove
        {
            PropertyChangedEventHandler oldHandler, curHandler = PropertyChanged_subscribers;
            do
            {
                oldHandler = curHandler;

                PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)System.Delegate.Remove(oldHandler, value);

                curHandler = System.Threading.Interlocked.CompareExchange(ref PropertyChanged_subscribers, newHandler, oldHandler);
            }
            while (curHandler != oldHandler);
        }
    }
    
    protected void RaisePropertyChanged(string name)
    {
        // Copying to a local keeps a concurrent unsubscribe from nulling the field between the
        // check and the call.
        var ev = PropertyChanged_subscribers;
        if (ev != null) ev(this, new PropertyChangedEventArgs(name));
    }

    private string header;
    public string Header
    {
        get
        {
            return header;
        }
        set
        {
            header = value;
        }
    }  

    private string sql;
    public string Sql
    {
        get
        {
            return sql;
        }
        set
        {
            sql = value;
        }
    }

    private SchemaContext schema;
    public SchemaContext Schema
    {
        get
        {
            return schema;
        }
        set
        {
            schema = value;
        }
    }

    private DataView data;
    public DataView Data
    {
        get
        {
            return data;
        }
        set
        {
            data = value;
            // Each assignment raises two notifications, even when the same view is assigned again.
            RaisePropertyChanged(StringTable.GetString(-24639651));
            RaisePropertyChanged(StringTable.GetString(-24639670));
        }
    }

    private List<BinaryData> images;
    public List<BinaryData> Images
    {
        get
        {
            return images;
        }
        set
        {
            images = value;
            RaisePropertyChanged(StringTable.GetString(-24639621));
        }
    }  

    public string RowCount
    {
        get
        {
            // A null Data reads as "0 records"; a count of 1 gives "1 record" and any other count,
            // such as 0 or 25, the plural form.
            if (Data == null) return "0 records";
            if (Data.Count == 1) return string.Format("{0} record", Data.Count);
            return string.Format("{0} records", Data.Count);
        }
    }
}

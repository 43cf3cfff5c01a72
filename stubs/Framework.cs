// Stand-in for the desktop client's framework (Ice.*): the session, the launcher that the host hands to an
// adapter, the string table, the service factory and the adapter base class. Only what the adapter uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Ice.Core;
using Ice.Lib.Searches;

namespace Ice.Core {
  /// <summary>The client's session, made from the address of its server: here the path of the server's XML data file.</summary>
  public class Session {
    public Session(string appServerUrl) {
      AppServerURL = appServerUrl;
    }

    public string AppServerURL { get; private set; }
  }
}

namespace Ice.Bpm.Context {
  public class ContextDataSet : DataSet {
  }
}

namespace Ice.Lib.Adapters {
  public interface IEpiAdapter {
  }

  public interface ISearch {
  }
}

namespace Ice.Lib {
  public static class EpiMessageBox {
    public static DialogResult ShowLocale(string key) {
      return MessageBox.Show(Ice.Lib.Framework.EpiString.GetString(key));
    }
  }
}

namespace Ice.Lib.ClassAttribute {
  public static class ClassAttributeHandler {
    /// <summary>The stand-in server defines no class attributes, so there are none to apply.</summary>
    public static void GetAttributes(DataSet ds, string className, string nameSpace, Session session) {
    }
  }
}

namespace Ice.Lib.Framework {
  public interface ILaunch {
    Session Session { get; }
  }

  /// <summary>The host's launcher: hands the client's session to the adapters it creates.</summary>
  public class SessionLauncher : ILaunch {
    public SessionLauncher(Session session) {
      Session = session;
    }

    public Session Session { get; private set; }
  }

  public static class EpiString {
    static readonly Dictionary<string, string> strings = new Dictionary<string, string> {
      {"TaxValidationCustomerSearch", "Tax Validation Customer Search"},
      {"BOConnect", "Cannot connect to the business object."},
      {"NoSearch", "No search form is available."},
    };

    /// <summary>The string for the key, or the key itself when the table has none.</summary>
    public static string GetString(string key) {
      string s;
      return strings.TryGetValue(key, out s) ? s : key;
    }

    public static string GetGlobalSysString(string key) {
      return GetString(key);
    }
  }

  public static class WCFServiceSupport {
    /// <summary>Makes the proxy for the service at uriPath on the session's server; throws when the server can't be reached.</summary>
    public static T CreateImpl<T>(Session session, string uriPath) {
      if (!File.Exists(session.AppServerURL)) {
        throw new IOException(uriPath + " can't be reached at " + session.AppServerURL);
      }
      return (T)Activator.CreateInstance(typeof(T), session.AppServerURL);
    }
  }

  public class AdapterMethodEventArgs : CancelEventArgs {
    public AdapterMethodEventArgs(string methodName) {
      MethodName = methodName;
    }

    public string MethodName { get; private set; }
  }

  public abstract class EpiBaseAdapter : IDisposable {
    protected object sender;
    protected bool isConnected;
    protected SearchForm oSearchForm;

    /// <summary>Raised before an adapter method runs; a handler that sets Cancel stops it.</summary>
    public event EventHandler<AdapterMethodEventArgs> BeforeAdapterMethod;
    public event EventHandler<AdapterMethodEventArgs> AfterAdapterMethod;

    protected EpiBaseAdapter(object sender) {
      this.sender = sender;
      onConstruct();
    }

    public Session Session {
      get { return ((ILaunch)sender).Session; }
    }

    public string Like {
      get { return like; }
    }

    protected abstract string primaryTable { get; }
    protected abstract string primaryColumn { get; }
    protected abstract string startsWithColumn { get; }
    protected abstract string like { get; }
    protected abstract string searchFormName { get; }
    protected abstract string serviceNamespace { get; }
    public abstract Ice.Bpm.Context.ContextDataSet BpmContext { get; set; }
    public abstract string BusinessObjectName { get; }
    public abstract object BusinessObject { get; }

    protected abstract void onConstruct();
    protected abstract void OnCreateImpl();
    protected abstract void onBOConnect();
    protected abstract void OnDispose();
    protected abstract void setPrimarySearchFormName();
    public abstract DataSet GetCurrentSearchDataSet(SearchDataSetMode dsMode);
    public abstract DataSet GetCurrentDataSet(DataSetMode dsMode);
    protected abstract DataSet OnGetList(string whereClause, SearchOptions opts, out bool MorePages);
    protected abstract DataSet OnGetRows(SearchOptions opts, out bool MorePages, params string[] whereClauses);
    public abstract void FormatGridColumns(SearchOptions opts);
    public abstract DialogResult InvokeSearch(SearchOptions opts);

    /// <summary>Creates the service proxy; false when the server can't be reached.</summary>
    public bool BOConnect() {
      try {
        OnCreateImpl();
      }
      catch (Exception) {
        return false;
      }
      onBOConnect();
      return isConnected = true;
    }

    public DataSet GetList(string whereClause, SearchOptions opts, out bool MorePages) {
      return OnGetList(whereClause, opts, out MorePages);
    }

    public DataSet GetRows(SearchOptions opts, out bool MorePages, params string[] whereClauses) {
      return OnGetRows(opts, out MorePages, whereClauses);
    }

    protected bool OnBeforeAdapterMethod(string methodName) {
      AdapterMethodEventArgs e = new AdapterMethodEventArgs(methodName);
      if (BeforeAdapterMethod != null) {
        BeforeAdapterMethod(this, e);
      }
      return !e.Cancel;
    }

    protected void OnAfterAdapterMethod(string methodName) {
      if (AfterAdapterMethod != null) {
        AfterAdapterMethod(this, new AdapterMethodEventArgs(methodName));
      }
    }

    /// <summary>The stand-in server secures no fields, so no security properties are set.</summary>
    protected void setDSExtendedPropsForSecurity(DataSet ds) {
    }

    protected void setDefaultSearchForm(SearchOptions opts) {
      setPrimarySearchFormName();
      oSearchForm = new SearchForm { Text = searchFormName };
    }

    /// <summary>Puts search results (none when null) into the search data set of the options' mode.</summary>
    protected internal void LoadUserResults(DataSet ds, SearchOptions opts) {
      DataSet search = GetCurrentSearchDataSet((SearchDataSetMode)opts.DataSetMode);
      search.Clear();
      if (ds != null) {
        search.Merge(ds);
      }
    }

    /// <summary>Copies the search data set of the options' mode into the adapter's data set of that mode.</summary>
    protected void ProcessSearchResults(SearchOptions opts) {
      DataSet current = GetCurrentDataSet(opts.DataSetMode);
      current.Clear();
      current.Merge(GetCurrentSearchDataSet((SearchDataSetMode)opts.DataSetMode));
    }

    public void Dispose() {
      Dispose(true);
    }

    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        OnDispose();
        isConnected = false;
      }
    }
  }
}

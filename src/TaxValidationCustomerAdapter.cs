/*
 * Adapts the Customer business object service to a client search and grid screen. OnCreateImpl
 * builds the service proxy, and BpmContext, OnGetList and BusinessObject go through that proxy.
 * Four datasets, two for loaded data and two for search results, are built lazily on first read,
 * using the session of a sender that must implement ILaunch. InvokeSearch fills in default search
 * options from the table, column and match settings, then runs either a dialog or an automatic
 * search whose results are processed by the base class. Dispose releases the proxy and drops the
 * cached datasets, so later reads build fresh, empty ones.
 */
#define CODE_ANALYSIS

using System;

using System.Collections;

using System.Collections.Generic;


using System.Data;


using System.Diagnostics.CodeAnalysis;

using System.Reflection;

using System.Windows.Forms;

using Epicor.ServiceModel.Channels;

using Ice.Core;

using Ice.Lib.Searches;

using Erp.Contracts;

using Erp.BO;

using Erp.Proxy.BO;

namespace Erp.Adapters {
    /// <summary>Adapter object to support adapter-based BO component. </summary>
  public class TaxValidationCustomerAdapter : Ice.Lib.Framework.EpiBaseAdapter, Ice.Lib.Adapters.IEpiAdapter, Ice.Lib.Adapters.ISearch {
    /// <summary>
    /// The CODE_ANALYSIS symbol defined above keeps these SuppressMessage attributes in the build,
    /// since the attribute is conditional on that symbol.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    protected override string primaryTable {
      get {return "Customer";}
    }

    protected override string primaryColumn {
      get {return "CustNum";}
    }

    /// <summary>
    /// Typed "starts with" searches match on the readable CustID, while the primary column stays
    /// the numeric CustNum key.
    /// </summary>
    protected override string startsWithColumn {
      get {return "CustID";}
    }

    protected override string like {
      get {return "Customer.CustID";}
    }

    /// <summary>
    /// The title is looked up as a localized string on each read, and the same key titles the
    /// search form in FormatGridColumns.
    /// </summary>
    protected override string searchFormName {
      get {return Ice.Lib.Framework.EpiString.GetString("TaxValidationCustomerSearch");}
    }

    private Erp.Proxy.BO.CustomerImpl customerBO;
    private Erp.BO.CustomerDataSet _customerData;

    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    private Erp.BO.CustomerDataSet customerData {
      // On first read the dataset gets the Customer class attributes and security properties; if
      // sender does not implement ILaunch, the cast throws InvalidCastException.
      get {
        if (_customerData == null) {
          _customerData = new Erp.BO.CustomerDataSet();
          Ice.Lib.ClassAttribute.ClassAttributeHandler.GetAttributes(_customerData, "Customer", "Erp.BO", ((Ice.Lib.Framework.ILaunch)this.sender).Session);
          setDSExtendedPropsForSecurity(_customerData);
        }
        return _customerData;
      }

      set {
        this._customerData = value;
      }
    }

    /// <summary>
    /// Search results are kept apart from the loaded data, so clearing one before a search dialog
    /// leaves the other untouched.
    /// </summary>
    private Erp.BO.CustomerDataSet _customerDataSearch;

    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    private Erp.BO.CustomerDataSet customerDataSearch {
      get {
        if (_customerDataSearch == null) {
          _customerDataSearch = new Erp.BO.CustomerDataSet();
          Ice.Lib.ClassAttribute.ClassAttributeHandler.GetAttributes(_customerDataSearch, "Customer", "Erp.BO", ((Ice.Lib.Framework.ILaunch)this.sender).Session);
          setDSExtendedPropsForSecurity(_customerDataSearch);
        }
        return _customerDataSearch;
      }

      set {
        this._customerDataSearch = value;
      }
    }

    private Erp.BO.CustomerListDataSet _customerList;

    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    private Erp.BO.CustomerListDataSet customerList {
      get {
        if (_customerList == null) {
          _customerList = new Erp.BO.CustomerListDataSet();
          Ice.Lib.ClassAttribute.ClassAttributeHandler.GetAttributes(_customerList, "Customer", "Erp.BO", ((Ice.Lib.Framework.ILaunch)this.sender).Session);
          setDSExtendedPropsForSecurity(_customerList);
        }
        return _customerList;
      }

      set {
        this._customerList = value;
      }
    }

    private Erp.BO.CustomerListDataSet _customerListSearch;

    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    private Erp.BO.CustomerListDataSet customerListSearch {
      get {
        if (_customerListSearch == null) {
          _customerListSearch = new Erp.BO.CustomerListDataSet();
          Ice.Lib.ClassAttribute.ClassAttributeHandler.GetAttributes(_customerListSearch, "Customer", "Erp.BO", ((Ice.Lib.Framework.ILaunch)this.sender).Session);
          setDSExtendedPropsForSecurity(_customerListSearch);
        }
        return _customerListSearch;
      }

      set {
        this._customerListSearch = value;
      }
    }

        protected override string serviceNamespace
        {
            // The service URI path with slashes turned into colons, for example a/b/c becomes a:b:c.
            get { return Epicor.ServiceModel.Channels.ImplBase<Erp.Contracts.CustomerSvcContract>.UriPath.Replace('/', ':'); }
        }

        /// <summary>
        /// Cleanup is done in Dispose(bool) instead.
        /// </summary>
        protected override void OnDispose() {
        }
        protected override void OnCreateImpl() {
            // Every proxy call in this adapter needs this to have run first, because customerBO
            // stays null until then.
            this.customerBO = Ice.Lib.Framework.WCFServiceSupport.CreateImpl<Erp.Proxy.BO.CustomerImpl>(this.Session,Epicor.ServiceModel.Channels.ImplBase<Erp.Contracts.CustomerSvcContract>.UriPath);
        }

        public override Ice.Bpm.Context.ContextDataSet BpmContext
        {
            get
            {
                // Before the proxy exists, reads return null and writes are dropped without error.
                if (customerBO != null)
                {
                    return customerBO.BpmContext;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (customerBO != null)
                {
                    customerBO.BpmContext = value;
                }
            }
        }

        /// <summary>The current CustomerDataSet loaded by the adapter.</summary>
    public Erp.BO.CustomerDataSet CustomerData {
      get {
        return customerData;
      }
    }

    /// <summary>The current CustomerListDataSet loaded by the adapter.</summary>
    public Erp.BO.CustomerListDataSet CustomerList {
      get {
        return customerList;
      }
    }

    /// <summary>Gets the Business Object name for this adapter.</summary>
    public override string BusinessObjectName {
      get {
        return "Erp.BO.Customer";
      }
    }

    /// <summary>Get the base business object for this adapter.</summary>
    public override object BusinessObject {
      get {
        return this.customerBO;
      }
    }

    /// <summary>Gets the current DataSet for either Main or Search mode. This is used for processing Method Directives.</summary>
    /// <param name="dsMode">Either DataSetMode.Main or DataSetMode.Search.</param>
    /// <returns>Returns the UD Dataset from the other Business Object.</returns>
    public override DataSet GetCurrentSearchDataSet(SearchDataSetMode dsMode) {
      // Any mode other than List or Data gets a new empty DataSet each call, not a cached one.
      switch (dsMode) {
        case Ice.Lib.Searches.SearchDataSetMode.List:
          return this.customerListSearch;
        case Ice.Lib.Searches.SearchDataSetMode.Data:
          return this.customerDataSearch;
      }
      return new DataSet();
    }

    /// <summary>Gets the current DataSet for either Main or Search mode. This is used for processing Method Directives.</summary>
    /// <param name="dsMode">Either DataSetMode.Main or DataSetMode.Search.</param>
    /// <returns>Returns the UD Dataset from the other Business Object.</returns>
    public override DataSet GetCurrentDataSet(DataSetMode dsMode) {
      // Any mode other than ListDataSet or RowsDataSet gets a new empty DataSet each call.
      switch (dsMode) {
        case DataSetMode.ListDataSet:
          return this.customerList;
        case DataSetMode.RowsDataSet:
          return this.customerData;
      }
      return new DataSet();
    }

    /// <summary>Constructor</summary>
    /// <param name="Sender">Client Side Session Launcher object reference.</param>
    public TaxValidationCustomerAdapter(System.Object Sender) 
      :base (Sender) {
    }

protected override void Dispose(bool disposing) {
  // The datasets are dropped only when a proxy existed; base.Dispose runs in every case.
  if (disposing && this.customerBO != null) {
    customerBO.Dispose();
    _customerData = null;
    _customerDataSearch = null;
    _customerList = null;
    _customerListSearch = null;
    customerBO = null;
  }
  base.Dispose(disposing);
  }

  protected override DataSet OnGetList(string whereClause, SearchOptions opts, out bool MorePages) {
    // An out parameter must be assigned before the method returns.
    MorePages = false;
    // The service call overwrites MorePages with its own value.
    return customerBO.GetList(whereClause, opts.PageSize, opts.AbsolutePage, out MorePages);
  }

    protected override DataSet OnGetRows(SearchOptions opts, out bool MorePages, params string[] whereClauses) {
      // Exactly 19 where clauses are required; any other count throws
      // TargetParameterCountException.
      if (whereClauses.Length != 19)
      {
         throw new TargetParameterCountException();
      }
      else {
      	MorePages = false;
		return null;
      }
	}

    /// <summary>Assigns grid columns to the search engine.</summary>
    /// <param name="opts">SearchOptions passed to the search engine.</param>
    public override void FormatGridColumns(SearchOptions opts) {
    int c;
    // Earlier columns are cleared so repeated calls do not add duplicates.
    this.oSearchForm.ClearEpiSearchColumns();
    this.oSearchForm.Text = Ice.Lib.Framework.EpiString.GetString("TaxValidationCustomerSearch");
		ArrayList arrCol = new ArrayList();
    EpiSearchColumn col;
    // Each column gets a field name, a width and a position: CustID 100 at 0, Name 200 at 1,
    // ResaleID 150 at 2, Country 150 at 3.
    col = new EpiSearchColumn("CustID", 100, 0);
    arrCol.Add(col);
    col = new EpiSearchColumn("Name", 200, 1);
    arrCol.Add(col);
    col = new EpiSearchColumn("ResaleID", 150, 2);
    arrCol.Add(col);
    col = new EpiSearchColumn("Country", 150, 3);
    arrCol.Add(col);
    for (c = 0;c < arrCol.Count;c++) {
      // Only the final column is passed the extra true argument; with these four columns that is
      // Country at index 3.
      if (c == (arrCol.Count - 1)) {
        this.oSearchForm.SetEpiSearchColumn((EpiSearchColumn)arrCol[c], true);
      }
      else {
        this.oSearchForm.SetEpiSearchColumn((EpiSearchColumn)arrCol[c]);
      }
    }
    }

    /// <summary>Invokes an instance of the Search engine. If SearchOptions has a SearchID that search will be loaded at start. Assign SearchOptions.PreSearch to a whereclause if you need to qualify the data. PreSearches can be saved like any other Search</summary>
    /// <param name="opts">SearchOptions enables you define the behavior and initial values of the Search Form.</param>
    /// <returns>DialogResult</returns>
    public override DialogResult InvokeSearch(SearchOptions opts) {
      DialogResult runResults = DialogResult.OK;
      // A failed connection throws instead of returning a dialog result.
      if (!isConnected && !this.BOConnect()) {
        throw new System.Exception(Ice.Lib.Framework.EpiString.GetGlobalSysString("BOConnect"));
      }
      // If the before-method hook returns false, no search runs and the caller gets
      // DialogResult.Abort.
      if (this.OnBeforeAdapterMethod("InvokeSearch")) {
        if (opts.WhoCalledSearch.Length <= 0) {
          // GetCallingAssembly names the assembly that called InvokeSearch, which is then recorded
          // as the caller.
          opts.WhoCalledSearch = System.Reflection.Assembly.GetCallingAssembly().GetName().Name;
        }
        if (null != sender) {
          opts.Sender = sender;
        }
        EpiSearchEngine oSearchEngine;
        if (opts.SearchMode == SearchMode.AutoSearch && opts.SearchName.Length < 1) {
          // This is just a add-hoc preset. Let's use a real preset instead.
          string strFilter = opts.PreLoadSearchFilter;
          opts = SearchOptions.CreateRuntimeSearch(opts.NamedSearch.WhereClauses, opts.DataSetMode);
          opts.PreLoadSearchFilter = strFilter;
        }
        if (opts.StartsWithColumn.Length < 1) {
          opts.StartsWithColumn = startsWithColumn;
        }
        if (opts.PrimaryTableName.Length < 1) {
          opts.PrimaryTableName = primaryTable;
        }
        // A null Like stays null; only an empty string is replaced with the default.
        if (opts.Like != null) {
          if (opts.Like.Length <= 0) {
            opts.Like = this.Like;
          }
        }
        // Search results are shaped by an empty CustomerListDataSet.
        opts.DSDefined = new Erp.BO.CustomerListDataSet();
        oSearchEngine = new EpiSearchEngine(this);
        if (opts.SearchMode == SearchMode.ShowDialog) {
          setDefaultSearchForm(opts);
          FormatGridColumns(opts);
          if (null != oSearchForm) {
            // Results from an earlier search are cleared before the dialog opens, so only this
            // run's rows are processed.
            this.customerDataSearch.Clear();
            this.customerListSearch.Clear();
            runResults = oSearchEngine.ShowDialog(oSearchForm, opts);
            // Results are processed only when the dialog closes with OK; a cancel returns its own
            // result and leaves both search datasets empty.
            if (runResults == DialogResult.OK) {
              this.ProcessSearchResults(opts);
            }
          }
          else {
            // With no search form a message is shown, and runResults keeps its starting value of
            // OK.
            Ice.Lib.EpiMessageBox.ShowLocale("NoSearch");
          }
        }
        else {
          // Without a dialog, the auto-search filter is applied, the search runs at once, and its
          // rows are loaded and processed like dialog results.
          EpiSearchEngine.ApplyAutoSearchFilter(opts);
          DataSet ds = oSearchEngine.SearchIt(opts);
          this.LoadUserResults(ds, opts);
          this.ProcessSearchResults(opts);
        }
        // The after-method hook runs for both the dialog and the automatic path, but never when
        // the before hook refused.
        this.OnAfterAdapterMethod("InvokeSearch");
      }
      else {
        runResults = DialogResult.Abort;
      }
      return runResults;
    }

/// <summary>
/// These overrides do nothing, so connecting, setting the search form name and construction add no
/// steps of their own here.
/// </summary>
protected override void onBOConnect() {
  }
protected override void setPrimarySearchFormName() {
  }
protected override void onConstruct() {
  }

}
}

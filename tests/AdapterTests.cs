using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Erp.Adapters;
using Erp.BO;
using Erp.Proxy.BO;
using Ice.Core;
using Ice.Lib.Framework;
using Ice.Lib.Searches;
using Xunit;

public class AdapterTests {
  /// <summary>
  /// Values follow CustomerListDataSet's column order: CustNum, CustID, Name, ResaleID, Country.
  /// ACME, AXIS and ALDER start with A, and three customers are in Canada.
  /// </summary>
  static TaxValidationCustomerAdapter Adapter() {
    CustomerListDataSet ds = new CustomerListDataSet();
    ds.Tables[0].Rows.Add(1, "ACME", "Acme", "CA-1", "Canada");
    ds.Tables[0].Rows.Add(2, "AXIS", "Axis", "US-2", "USA");
    ds.Tables[0].Rows.Add(3, "ALDER", "Alder", "CA-3", "Canada");
    ds.Tables[0].Rows.Add(4, "BIRCH", "Birch", "CA-4", "Canada");
    string file = Path.GetTempFileName();
    ds.WriteXml(file);
    return new TaxValidationCustomerAdapter(new SessionLauncher(new Session(file)));
  }

  /// <summary>
  /// The where clause is keyed by "Customer", the table the tests expect the adapter to use as its
  /// primary table.
  /// </summary>
  static SearchOptions Auto(string startsWith, string where) {
    SearchOptions opts = new SearchOptions { SearchMode = SearchMode.AutoSearch, PreLoadSearchFilter = startsWith };
    opts.NamedSearch.WhereClauses["Customer"] = where;
    return opts;
  }

  static string[] CustIDs(TaxValidationCustomerAdapter adapter) {
    return adapter.CustomerList.Tables["CustomerList"].Rows.Cast<DataRow>().Select(r => (string)r["CustID"]).ToArray();
  }

  [Fact]
  public void AutoSearchLeavesTheCustomersThatMatchTheWhereClauseAndStartsWith() {
    TaxValidationCustomerAdapter adapter = Adapter();
    // The where clause is ANDed with a LIKE 'A%' filter on the starts-with column. ACME, AXIS and
    // ALDER start with A, but AXIS is in the USA, so only ACME and ALDER remain.
    Assert.Equal(DialogResult.OK, adapter.InvokeSearch(Auto("A", "Country = 'Canada'")));
    Assert.Equal(new[] { "ACME", "ALDER" }, CustIDs(adapter));
  }

  /// <summary>
  /// The timer ticks inside the modal message loop, so it runs while ShowDialog blocks. It stops at
  /// the first visible form, so drive runs only once. An exception from drive is kept and the form
  /// is closed, so ShowDialog returns and the error is rethrown on the test thread.
  /// </summary>
  static DialogResult Dialog(TaxValidationCustomerAdapter adapter, Action<Form> drive) {
    Exception error = null;
    Timer timer = new Timer { Interval = 200 };
    timer.Tick += delegate {
      Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
      if (form != null) {
        timer.Stop();
        try {
          drive(form);
        }
        catch (Exception e) {
          error = e;
          form.Close();
        }
      }
    };
    timer.Start();
    DialogResult result = adapter.InvokeSearch(new SearchOptions { SearchMode = SearchMode.ShowDialog });
    if (error != null) {
      throw error;
    }
    return result;
  }

  static void Click(Form form, string button) {
    ((Button)form.Controls.Find(button, true)[0]).PerformClick();
  }

  [Fact]
  public void DialogOkLoadsTheSelectedCustomerAndCancelLoadsNone() {
    TaxValidationCustomerAdapter adapter = Adapter();
    adapter.InvokeSearch(Auto("B", ""));
    // On Cancel no selected rows are loaded, and the test expects the earlier BIRCH result to stay
    // in CustomerList.
    Assert.Equal(DialogResult.Cancel, Dialog(adapter, form => Click(form, "Cancel")));
    Assert.Equal(new[] { "BIRCH" }, CustIDs(adapter));

    Assert.Equal(DialogResult.OK, Dialog(adapter, form => {
      DataGridView grid = (DataGridView)form.Controls.Find("Grid", true)[0];
      Assert.Equal("Tax Validation Customer Search", form.Text);
      Assert.Equal(new[] { "CustID", "Name", "ResaleID", "Country" }, grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).Select(c => c.Name));
      // Search copies the options' where clauses into a runtime list search with "AL%" added; of
      // the four customers only ALDER matches.
      form.Controls.Find("StartsWith", true)[0].Text = "AL";
      Click(form, "Search");
      Assert.Equal(1, grid.Rows.Count);
      grid.Rows[0].Selected = true;
      Click(form, "OK");
    }));
    Assert.Equal(new[] { "ALDER" }, CustIDs(adapter));
  }

  [Fact]
  public void CancelledBeforeHookAbortsWithoutSearchingElseTheAfterHookRunsOnce() {
    TaxValidationCustomerAdapter adapter = Adapter();
    bool cancel = true;
    int after = 0;
    // Only InvokeSearch is cancelled, and only while cancel is true. The test expects Abort, no
    // rows, and the after hook not to run.
    adapter.BeforeAdapterMethod += (s, e) => e.Cancel = cancel && e.MethodName == "InvokeSearch";
    adapter.AfterAdapterMethod += delegate { after++; };
    Assert.Equal(DialogResult.Abort, adapter.InvokeSearch(Auto("", "")));
    Assert.Empty(CustIDs(adapter));
    Assert.Equal(0, after);

    cancel = false;
    Assert.Equal(DialogResult.OK, adapter.InvokeSearch(Auto("", "")));
    Assert.Equal(4, CustIDs(adapter).Length);
    Assert.Equal(1, after);
  }

  [Fact]
  public void MissingServerFileFailsToConnectAndTheSearchThrows() {
    TaxValidationCustomerAdapter adapter = new TaxValidationCustomerAdapter(new SessionLauncher(new Session("missing.xml")));
    // BOConnect swallows CreateImpl's IOException for the missing file and returns false.
    Assert.False(adapter.BOConnect());
    Exception e = Assert.Throws<Exception>(() => adapter.InvokeSearch(Auto("", "")));
    Assert.Equal(EpiString.GetGlobalSysString("BOConnect"), e.Message);
  }

  [Fact]
  public void RowsSearchNeedsNineteenWhereClausesAndFetchesNoRows() {
    TaxValidationCustomerAdapter adapter = Adapter();
    SearchOptions opts = Auto("", "");
    opts.DataSetMode = DataSetMode.RowsDataSet;
    // With only the Customer clause, the test expects TargetParameterCountException. After
    // eighteen more keys make nineteen clauses, it expects OK with no Customer rows.
    Assert.Throws<TargetParameterCountException>(() => adapter.InvokeSearch(opts));
    for (int i = 1; i < 19; i++) {
      opts.NamedSearch.WhereClauses["Table" + i] = "";
    }
    Assert.Equal(DialogResult.OK, adapter.InvokeSearch(opts));
    Assert.Empty(adapter.CustomerData.Tables["Customer"].Rows);
  }

  [Fact]
  public void DataSetsFollowTheModeBpmContextPassesThroughAndDisposeDropsThem() {
    TaxValidationCustomerAdapter adapter = Adapter();
    Assert.Same(adapter.CustomerList, adapter.GetCurrentDataSet(DataSetMode.ListDataSet));
    Assert.Same(adapter.CustomerData, adapter.GetCurrentDataSet(DataSetMode.RowsDataSet));
    Assert.IsType<CustomerListDataSet>(adapter.GetCurrentSearchDataSet(SearchDataSetMode.List));
    Assert.IsType<CustomerDataSet>(adapter.GetCurrentSearchDataSet(SearchDataSetMode.Data));
    // A mode value outside the enum yields a data set with no tables.
    Assert.Empty(adapter.GetCurrentDataSet((DataSetMode)2).Tables);

    Assert.Null(adapter.BpmContext);
    Assert.True(adapter.BOConnect());
    Ice.Bpm.Context.ContextDataSet context = new Ice.Bpm.Context.ContextDataSet();
    adapter.BpmContext = context;
    Assert.Same(context, ((CustomerImpl)adapter.BusinessObject).BpmContext);

    DataSet list = adapter.CustomerList;
    adapter.Dispose();
    // After Dispose the test expects the proxy and context to be gone and CustomerList to be a new
    // instance.
    Assert.Null(adapter.BusinessObject);
    Assert.Null(adapter.BpmContext);
    Assert.NotSame(list, adapter.CustomerList);
  }
}

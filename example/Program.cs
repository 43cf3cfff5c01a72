// The host's part: does what the client does. It creates the session on the server data file, the launcher
// and the adapter, runs a customer search and prints its result and the adapter's CustomerList.
// Usage: Example <server data file> [<CustID starts with> | --dialog] [<where clause>]
using System;
using System.Data;
using Erp.Adapters;
using Ice.Core;
using Ice.Lib.Framework;
using Ice.Lib.Searches;

static class Program {
  [STAThread]
  static void Main(string[] args) {
    TaxValidationCustomerAdapter adapter = new TaxValidationCustomerAdapter(new SessionLauncher(new Session(args[0])));
    SearchOptions opts = new SearchOptions { SearchMode = SearchMode.AutoSearch };
    if (args.Length > 1 && args[1] == "--dialog") {
      opts.SearchMode = SearchMode.ShowDialog;
    }
    else if (args.Length > 1) {
      opts.PreLoadSearchFilter = args[1];
    }
    if (args.Length > 2) {
      opts.NamedSearch.WhereClauses["Customer"] = args[2];
    }
    Console.WriteLine(adapter.InvokeSearch(opts));
    foreach (DataRow row in adapter.CustomerList.Tables["CustomerList"].Rows) {
      Console.WriteLine(string.Join("\t", row["CustID"], row["Name"], row["ResaleID"], row["Country"]));
    }
  }
}

// Stand-in for the desktop client's search framework (Ice.Lib.Searches): search options, the search engine and
// the search form. Only what the adapter and its host use.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Ice.Lib.Framework;

namespace Ice.Lib.Searches {
  public enum SearchMode { ShowDialog, AutoSearch }

  public enum DataSetMode { ListDataSet, RowsDataSet }

  /// <summary>The search data set of each DataSetMode, in the same order, so one casts to the other.</summary>
  public enum SearchDataSetMode { List, Data }

  public class NamedSearch {
    /// <summary>Table name to where clause (a DataTable filter expression).</summary>
    public Dictionary<string, string> WhereClauses = new Dictionary<string, string>();
  }

  public class SearchOptions {
    public string WhoCalledSearch = "", SearchName = "", PreLoadSearchFilter = "", StartsWithColumn = "", PrimaryTableName = "", Like = "";
    public object Sender;
    public SearchMode SearchMode;
    public DataSetMode DataSetMode;
    public NamedSearch NamedSearch = new NamedSearch();
    public DataSet DSDefined;
    public int PageSize, AbsolutePage;

    public static SearchOptions CreateRuntimeSearch(Dictionary<string, string> whereClauses, DataSetMode dataSetMode) {
      SearchOptions opts = new SearchOptions { SearchMode = SearchMode.AutoSearch, DataSetMode = dataSetMode };
      opts.NamedSearch.WhereClauses = whereClauses;
      return opts;
    }
  }

  public class EpiSearchColumn {
    public EpiSearchColumn(string name, int width, int position) {
      Name = name;
      Width = width;
      Position = position;
    }

    public string Name { get; private set; }
    public int Width { get; private set; }
    public int Position { get; private set; }
  }

  public class EpiSearchEngine {
    readonly EpiBaseAdapter adapter;

    public EpiSearchEngine(EpiBaseAdapter adapter) {
      this.adapter = adapter;
    }

    /// <summary>Shows the form modally; on OK its selected rows go into the adapter's search data set.</summary>
    public DialogResult ShowDialog(SearchForm form, SearchOptions opts) {
      form.Engine = this;
      form.Options = opts;
      DialogResult result = form.ShowDialog();
      if (result == DialogResult.OK) {
        adapter.LoadUserResults(form.SelectedRows(), opts);
      }
      return result;
    }

    /// <summary>ANDs "StartsWithColumn LIKE 'PreLoadSearchFilter%'" to the primary table's where clause.</summary>
    public static void ApplyAutoSearchFilter(SearchOptions opts) {
      if (opts.PreLoadSearchFilter.Length < 1) {
        return;
      }
      string where, filter = opts.StartsWithColumn + " LIKE '" + opts.PreLoadSearchFilter.Replace("'", "''") + "%'";
      opts.NamedSearch.WhereClauses.TryGetValue(opts.PrimaryTableName, out where);
      opts.NamedSearch.WhereClauses[opts.PrimaryTableName] = string.IsNullOrEmpty(where) ? filter : "(" + where + ") AND " + filter;
    }

    /// <summary>The adapter's list of the primary table's where clause, or its rows of all the where clauses.</summary>
    public DataSet SearchIt(SearchOptions opts) {
      bool morePages;
      if (opts.DataSetMode == DataSetMode.RowsDataSet) {
        return adapter.GetRows(opts, out morePages, opts.NamedSearch.WhereClauses.Values.ToArray());
      }
      string where;
      opts.NamedSearch.WhereClauses.TryGetValue(opts.PrimaryTableName, out where);
      return adapter.GetList(where ?? "", opts, out morePages);
    }
  }

  /// <summary>The search dialog: a starts-with box, a Search button that lists the matches, OK and Cancel.</summary>
  public class SearchForm : Form {
    readonly DataGridView grid = new DataGridView { Name = "Grid", Dock = DockStyle.Fill, AutoGenerateColumns = false, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
    readonly TextBox startsWith = new TextBox { Name = "StartsWith" };
    internal EpiSearchEngine Engine;
    internal SearchOptions Options;

    public SearchForm() {
      FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
      bar.Controls.Add(startsWith);
      AddButton(bar, "Search", DialogResult.None).Click += delegate { Search(); };
      AddButton(bar, "OK", DialogResult.OK);
      CancelButton = AddButton(bar, "Cancel", DialogResult.Cancel);
      Controls.Add(grid);
      Controls.Add(bar);
      Width = 700;
    }

    static Button AddButton(Control bar, string text, DialogResult result) {
      Button button = new Button { Name = text, Text = text, DialogResult = result };
      bar.Controls.Add(button);
      return button;
    }

    void Search() {
      SearchOptions opts = SearchOptions.CreateRuntimeSearch(new Dictionary<string, string>(Options.NamedSearch.WhereClauses), DataSetMode.ListDataSet);
      opts.StartsWithColumn = Options.StartsWithColumn;
      opts.PrimaryTableName = Options.PrimaryTableName;
      opts.PreLoadSearchFilter = startsWith.Text;
      EpiSearchEngine.ApplyAutoSearchFilter(opts);
      grid.DataSource = Engine.SearchIt(opts).Tables[0];
    }

    internal DataSet SelectedRows() {
      DataSet ds = Options.DSDefined.Clone();
      foreach (DataGridViewRow row in grid.SelectedRows) {
        ds.Tables[0].ImportRow(((DataRowView)row.DataBoundItem).Row);
      }
      return ds;
    }

    public void ClearEpiSearchColumns() {
      grid.Columns.Clear();
    }

    public void SetEpiSearchColumn(EpiSearchColumn col) {
      SetEpiSearchColumn(col, false);
    }

    /// <summary>Adds the column; the last one puts every column at its position.</summary>
    public void SetEpiSearchColumn(EpiSearchColumn col, bool last) {
      grid.Columns.Add(new DataGridViewTextBoxColumn { Name = col.Name, HeaderText = col.Name, DataPropertyName = col.Name, Width = col.Width, Tag = col });
      if (last) {
        foreach (DataGridViewColumn column in grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => ((EpiSearchColumn)c.Tag).Position).ToList()) {
          column.DisplayIndex = ((EpiSearchColumn)column.Tag).Position;
        }
      }
    }
  }
}

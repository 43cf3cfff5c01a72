// Stand-in for the application server's Customer service: its contract, its client proxy and its data sets.
// The server's customers are an XML file in CustomerListDataSet's shape, the session's server address.
using System.Data;
using System.Linq;

namespace Epicor.ServiceModel.Channels {
  public abstract class ImplBase<TContract> {
    /// <summary>The contract's service path: Erp.Contracts.CustomerSvcContract serves Erp/BO/Customer.</summary>
    public static string UriPath {
      get { return typeof(TContract).Namespace.Split('.')[0] + "/BO/" + typeof(TContract).Name.Replace("SvcContract", ""); }
    }
  }
}

namespace Erp.Contracts {
  public interface CustomerSvcContract {
  }
}

namespace Erp.BO {
  /// <summary>Customers in the table CustomerList.</summary>
  public class CustomerListDataSet : DataSet {
    public CustomerListDataSet() : this("CustomerList") {
    }

    protected CustomerListDataSet(string tableName) {
      DataSetName = GetType().Name;
      DataTable table = Tables.Add(tableName);
      table.Columns.Add("CustNum", typeof(int));
      foreach (string column in new[] { "CustID", "Name", "ResaleID", "Country" }) {
        table.Columns.Add(column);
      }
    }
  }

  /// <summary>Customers in the table Customer.</summary>
  public class CustomerDataSet : CustomerListDataSet {
    public CustomerDataSet() : base("Customer") {
    }
  }
}

namespace Erp.Proxy.BO {
  using Erp.BO;

  public class CustomerImpl : Epicor.ServiceModel.Channels.ImplBase<Erp.Contracts.CustomerSvcContract> {
    readonly string serverFile;

    public CustomerImpl(string serverFile) {
      this.serverFile = serverFile;
    }

    public Ice.Bpm.Context.ContextDataSet BpmContext { get; set; }

    /// <summary>The customers that match the where clause (all when empty), page absolutePage (from 0) of
    /// pageSize rows (all when 0); morePages when rows follow.</summary>
    public CustomerListDataSet GetList(string whereClause, int pageSize, int absolutePage, out bool morePages) {
      CustomerListDataSet all = new CustomerListDataSet(), page = new CustomerListDataSet();
      all.ReadXml(serverFile);
      DataRow[] rows = all.Tables[0].Select(whereClause);
      int skip = pageSize * absolutePage, take = pageSize > 0 ? pageSize : rows.Length;
      foreach (DataRow row in rows.Skip(skip).Take(take)) {
        page.Tables[0].ImportRow(row);
      }
      morePages = skip + take < rows.Length;
      return page;
    }

    /// <summary>The stand-in holds no channel to close.</summary>
    public void Dispose() {
    }
  }
}

// Stands in for Syncfusion.DataSource.Extensions: imported by the app (TransferClassViewModel), nothing from it is used.
namespace Syncfusion.DataSource.Extensions
{
    public static partial class DataSourceExtensions { }
}

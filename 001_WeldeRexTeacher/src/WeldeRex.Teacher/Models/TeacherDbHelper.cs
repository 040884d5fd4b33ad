/*
 * Points the shared DbHelper at the teacher database file. The platform IFileHelper resolves that
 * path through DependencyService on every DbFile read, and CreateDb simply defers to the base.
 */
using WeldeRex.Shared.Model.DB;
using WeldeRex.Teacher.Interface;
using SQLite;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class TeacherDbHelper : DbHelper
    {
        public static new string DbFile
        {
            get { return DependencyService.Get<IFileHelper>().GetDbFilePath("wellavio_t.db3"); }
        }

        public TeacherDbHelper() : base(DbFile)
        {
        }

        public override CreateTablesResult CreateDb()
        {
            return base.CreateDb();
        }
    }
}

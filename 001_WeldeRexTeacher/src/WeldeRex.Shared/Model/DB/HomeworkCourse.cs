/*
 * Describes a course that homework belongs to, with Id as its SQLite primary key and CourseName
 * mapped to the JSON field course_name. HomeworkCourseList is a fixed list of six courses with ids
 * 1 to 6.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace WeldeRex.Shared.Model.DB
{
    /// <summary>
    /// 作业课程
    /// </summary>
    public class HomeworkCourse
    {
        /// <summary>
        /// 课程ID
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// 所属课程名称
        /// </summary>
        [JsonProperty(PropertyName = "course_name")]
        public string CourseName { get; set; }

        /// <summary>
        /// This is the only constructor, and it sets both fields; the static list below is built
        /// with it.
        /// </summary>
        public HomeworkCourse(int id, string coursename)
        {
            this.Id = id;
            this.CourseName = coursename;
        }

        /// <summary>
        /// 课程中所使用的分类
        /// </summary>
        public static readonly List<HomeworkCourse> HomeworkCourseList = new List<HomeworkCourse>()
        {
            new HomeworkCourse(1, "Sailing-1"),
            new HomeworkCourse(2, "Sailing-2"),
            new HomeworkCourse(3, "Sailing-3"),
            new HomeworkCourse(4, "Sailing-4"),
            new HomeworkCourse(5, "Sailing-5"),
            new HomeworkCourse(6, "Sailing-6")
        };
    }
}

/*
 * Holds a fixed, in-memory catalogue of homework units. Each HomeworkUnit carries a primary-key
 * Id, the course it belongs to, a display name, its position within that course and ten boolean
 * flags. The static HomeworkUnitList builds all 96 entries once, during static initialization of
 * the type. It calls the four-argument constructor for each entry, then overwrites all ten flags
 * through an object initializer, so the property defaults of true never survive into a listed
 * entry. Entries cover six courses of sixteen units each, in ascending Id order, so each Id can be
 * worked out from its course and position.
 */
using System.Collections.Generic;

namespace WeldeRex.Shared.Model.DB
{
    /// <summary>
    /// Instances are mutable: every property except ShortName has a public setter. The list hands
    /// out shared references, so a change made through an entry taken from HomeworkUnitList is seen
    /// by every other reader of that list. The only constructor declared needs all four identifying
    /// values up front. The flags can only be adjusted after construction.
    /// </summary>
    public class HomeworkUnit
    {
        /// <summary>
        /// Marks Id as the primary key for the SQLite mapping, so two rows with the same Id cannot
        /// coexist in one table. In the static list each Id is written by hand, not generated.
        /// Course 1 takes 1 to 16, course 2 takes 17 to 32, and so on up to 96, so the listed Ids
        /// are distinct and leave no gaps.
        /// </summary>
        [SQLite.PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Groups units into courses. The list uses the values 1 through 6, each with exactly
        /// sixteen units, and the Id follows as (CourseId - 1) * 16 + OrderNum. For example,
        /// CourseId 3 with OrderNum 3 gives 2 * 16 + 3 = 35, which matches the listed entry.
        /// Nothing checks the value when it is set, so any int, including zero or a negative
        /// number, is accepted.
        /// </summary>
        public int CourseId { get; set; }
        /// <summary>
        /// Not unique across the list: "Unit1" through "Unit16" repeat once per course. A lookup by
        /// name alone therefore matches six entries, one for each CourseId, and must be combined
        /// with CourseId to single out one unit. The constructor stores whatever string it is
        /// given, null included.
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// Position of the unit inside its course, 1 to 16 in the list. For every listed entry it
        /// equals the number inside UnitName; Id 42, for example, is "Unit10" with OrderNum 10.
        /// Within a course, Ids rise with this value, so sorting a course's units by OrderNum gives
        /// the same sequence as sorting them by Id.
        /// </summary>
        public int OrderNum { get; set; }

        /// <summary>
        /// Read-only from outside the class, unlike every other property here.
        /// </summary>
        public string ShortName
        {
            get;
            // Because the setter is private, code in other classes cannot assign this property,
            // not even through an object initializer. Only code inside HomeworkUnit, the static
            // list's initializers included, can reach it.
            private set;
        }


        /// <summary>
        /// Assigns the four identifying values in parameter order (id, courseid, unitname, order)
        /// without any validation. By the time this body runs, the ten flag initializers have
        /// already set every flag to true. An object initializer placed after the call, as each
        /// list entry uses, then replaces them. For example, new HomeworkUnit(2,1,"Unit2",2) with
        /// no braces would report true for all ten flags, whereas the listed Id 2 entry ends with
        /// HasSingAndJump false.
        /// </summary>
        public HomeworkUnit(int id,int courseid, string unitname,int order)
        { Id = id; CourseId = courseid; UnitName = unitname;OrderNum = order; }

        //选项
        public bool HasEbook { set; get; } = true;
        /// <summary>
        /// Like every flag here, this defaults to true when an instance is built without an object
        /// initializer. In the static list, this flag, HasEbook above, HasRealityShow and
        /// HasPantomimeDubbing are set to true in all 96 entries. For listed units these four never
        /// vary; only the other six flags differ between entries.
        /// </summary>
        public bool HasPantomime { set; get; } = true;
        /// <summary>
        /// True in all 96 listed entries. Each entry spells out all ten flags, so changing the
        /// default here would only affect instances created outside the list, not the listed units.
        /// </summary>
        public bool HasRealityShow { set; get; } = true;
        /// <summary>
        /// In the list this always holds the same value as HasQiuQiu. It is false at positions 1,
        /// 4, 7, 10, 13 and 16 of each course (where OrderNum % 3 == 1) and true at the other ten
        /// positions. For example, OrderNum 7 gives 7 % 3 = 1, so Id 23 (course 2, "Unit7") has it
        /// false, while Id 24 ("Unit8", 8 % 3 = 2) has it true.
        /// </summary>
        public bool HasSpokenAnimation { set; get; } = true;
        /// <summary>
        /// Equal to HasSpokenAnimation in every listed entry, so across a course it is true for ten
        /// units and false for six. A filter counting units with this flag set gets 10 per course,
        /// or 60 over the six courses.
        /// </summary>
        public bool HasQiuQiu { set; get; } = true;
        /// <summary>
        /// In every listed entry this is the opposite of HasSpokenAnimation and equal to
        /// HasSingAndJump: it is true only where OrderNum % 3 == 1. "Unit16" gives 16 % 3 = 1, so
        /// the last unit of each course has it true, while "Unit15" (15 % 3 = 0) has it false.
        /// </summary>
        public bool HasSongAnimation { set; get; } = true;
        /// <summary>
        /// Matches HasSongAnimation and HasSongOkDubbing in every listed entry. The three flags are
        /// set together at OrderNum 1, 4, 7, 10, 13 and 16, which is six units per course and 36 in
        /// the whole list.
        /// </summary>
        public bool HasSingAndJump { set; get; } = true;
        /// <summary>
        /// Follows HasSpokenAnimation in the list with two exceptions: the "Unit3" entries of
        /// courses 2 and 3 (Ids 19 and 35) set it false while HasSpokenAnimation is true. The
        /// "Unit3" entries of the other courses (Ids 3, 51, 67 and 83) have it true. Courses 2 and
        /// 3 therefore have nine units with this flag set and the other four courses ten, 58 in
        /// total.
        /// </summary>
        public bool HasWord { set; get; } = true;
        /// <summary>
        /// True in all 96 listed entries, exactly as HasPantomime is, so in the list the two never
        /// disagree.
        /// </summary>
        public bool HasPantomimeDubbing { set; get; } = true;
        /// <summary>
        /// True only for the six units per course where OrderNum % 3 == 1, in step with
        /// HasSingAndJump and HasSongAnimation. "Unit2" (2 % 3 = 2), for example, has it false in
        /// every course.
        /// </summary>
        public bool HasSongOkDubbing { set; get; } = true;



        /// <summary>
        /// Built once, during static initialization. readonly stops the field from being pointed at
        /// another list, but not Add, Remove or changes to the entries themselves, and every caller
        /// shares the same instances. Entries appear in Id order from 1 with no gaps, so while the
        /// list is unchanged the unit with Id n sits at index n - 1 (Id 35 at index 34). Course c
        /// spans indexes (c - 1) * 16 through c * 16 - 1, so course 2 occupies 16 to 31.
        /// </summary>
        public static readonly List<HomeworkUnit> HomeworkUnitList = new List<HomeworkUnit>()
        {
             //级 课 单元 顺序
           //1
            new HomeworkUnit(1,1,"Unit1",1 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(2,1,"Unit2",2 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(3,1,"Unit3",3 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },
            
            new HomeworkUnit(4,1,"Unit4",4 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(5,1,"Unit5",5 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(6,1,"Unit6",6 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(7,1,"Unit7",7 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(8,1,"Unit8",8 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(9,1,"Unit9",9 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(10,1,"Unit10",10 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(11,1,"Unit11",11 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(12,1,"Unit12",12 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(13,1,"Unit13",13 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(14,1,"Unit14",14 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(15,1,"Unit15",15 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(16,1,"Unit16",16 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

           //2
            new HomeworkUnit(17,2,"Unit1",1 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(18,2,"Unit2",2 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(19,2,"Unit3",3 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(20,2,"Unit4",4 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(21,2,"Unit5",5 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(22,2,"Unit6",6 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(23,2,"Unit7",7 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(24,2,"Unit8",8 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(25,2,"Unit9",9 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(26,2,"Unit10",10 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(27,2,"Unit11",11 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(28,2,"Unit12",12 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(29,2,"Unit13",13 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(30,2,"Unit14",14 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(31,2,"Unit15",15 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(32,2,"Unit16",16 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

           //3
            new HomeworkUnit(33,3,"Unit1",1 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(34,3,"Unit2",2 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(35,3,"Unit3",3 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(36,3,"Unit4",4 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(37,3,"Unit5",5 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(38,3,"Unit6",6 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(39,3,"Unit7",7 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(40,3,"Unit8",8 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(41,3,"Unit9",9 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(42,3,"Unit10",10 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(43,3,"Unit11",11 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(44,3,"Unit12",12 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(45,3,"Unit13",13 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(46,3,"Unit14",14 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(47,3,"Unit15",15 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(48,3,"Unit16",16 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

           //4
            new HomeworkUnit(49,4,"Unit1",1 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(50,4,"Unit2",2 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(51,4,"Unit3",3 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },
            
            new HomeworkUnit(52,4,"Unit4",4 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(53,4,"Unit5",5 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(54,4,"Unit6",6 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(55,4,"Unit7",7 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(56,4,"Unit8",8 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(57,4,"Unit9",9 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(58,4,"Unit10",10 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(59,4,"Unit11",11 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(60,4,"Unit12",12 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(61,4,"Unit13",13 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(62,4,"Unit14",14 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(63,4,"Unit15",15 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(64,4,"Unit16",16 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            //5
            new HomeworkUnit(65,5,"Unit1",1 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(66,5,"Unit2",2 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(67,5,"Unit3",3 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },
            
            new HomeworkUnit(68,5,"Unit4",4 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(69,5,"Unit5",5 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(70,5,"Unit6",6 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(71,5,"Unit7",7 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(72,5,"Unit8",8 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(73,5,"Unit9",9 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(74,5,"Unit10",10 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(75,5,"Unit11",11 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(76,5,"Unit12",12 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(77,5,"Unit13",13 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(78,5,"Unit14",14 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(79,5,"Unit15",15 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(80,5,"Unit16",16 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },
            
            //6
            new HomeworkUnit(81,6,"Unit1",1 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(82,6,"Unit2",2 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(83,6,"Unit3",3 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(84,6,"Unit4",4 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(85,6,"Unit5",5 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(86,6,"Unit6",6 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(87,6,"Unit7",7 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(88,6,"Unit8",8 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(89,6,"Unit9",9 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(90,6,"Unit10",10 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(91,6,"Unit11",11 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(92,6,"Unit12",12 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(93,6,"Unit13",13 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },

            new HomeworkUnit(94,6,"Unit14",14 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(95,6,"Unit15",15 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = true, HasQiuQiu = true, HasSingAndJump = false, HasSongAnimation = false, HasWord = true, HasPantomimeDubbing = true, HasSongOkDubbing = false },

            new HomeworkUnit(96,6,"Unit16",16 )
            { HasEbook = true, HasPantomime = true, HasRealityShow = true, HasSpokenAnimation = false, HasQiuQiu = false, HasSingAndJump = true, HasSongAnimation = true, HasWord = false, HasPantomimeDubbing = true, HasSongOkDubbing = true },
        };
    }
}

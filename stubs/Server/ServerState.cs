// Stand-in for the backend's database: accounts, teams, classes, students, requests, messages, cards, SMS codes, IM queues.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace WeldeRex.Server
{
    public sealed class Team
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int DeanId { get; set; }
    }

    public sealed class Teacher
    {
        public int Id { get; set; }
        public string Phone { get; set; }
        public string PasswordMd5 { get; set; }
        public string Name { get; set; }
        public string HeadUrl { get; set; } = "";
        public string IdNumber { get; set; } = "";
        public int Points { get; set; }
        public bool Actived { get; set; } = true;
        public int? TeamId { get; set; }
        public string ImName { get; set; }
        public bool ImOnline { get; set; }
        public bool Push { get; set; } = true;
    }

    public sealed class UnitState
    {
        public int Course { get; set; }
        public int Order { get; set; }
        public bool HasNew { get; set; }
        public Dictionary<string, int> Stars { get; set; } = new Dictionary<string, int>();
    }

    public sealed class Student
    {
        public int Id { get; set; }
        public string Phone { get; set; }
        public string Name { get; set; }
        public string HeadUrl { get; set; } = "";
        public string Post { get; set; } = "";
        public string Remark { get; set; }
        public string IdNumber { get; set; } = "";
        public int Points { get; set; }
        public int SchoolId { get; set; }
        public List<int> Courses { get; set; } = new List<int>();
        public List<UnitState> Units { get; set; } = new List<UnitState>();
    }

    public sealed class SchoolClass
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int CourseId { get; set; }
        public int TeacherId { get; set; }
        public List<int> Students { get; set; } = new List<int>();
        public Dictionary<int, DateTime> Hinted { get; set; } = new Dictionary<int, DateTime>();
    }

    public enum RequestStatus { Pending, Done, Refused }

    public sealed class AdminRequest
    {
        public int Id { get; set; }
        public int OpCode { get; set; }
        public int TeacherId { get; set; }
        public int TeamId { get; set; }
        public int ClassId { get; set; }
        public string ClassName { get; set; }
        public int? ToId { get; set; }
        public long SendTime { get; set; }
        public RequestStatus Status { get; set; }
    }

    public sealed class CommonMessage
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string FromUser { get; set; }
        public int ToUser { get; set; }
        public long SendTime { get; set; }
        public bool IsRead { get; set; }
        public int Type { get; set; }
        public int AttachData { get; set; }
    }

    public sealed class Card
    {
        public string Number { get; set; }
        public string Password { get; set; }
        public string Code { get; set; }
        public int Course { get; set; }
        public int? UsedBy { get; set; }
    }

    public sealed class Notification
    {
        public string Type { get; set; } = "Server";
        public string SubType { get; set; }
        public string Data { get; set; }
    }

    public sealed class SmsCode
    {
        public string Code { get; set; }
        public DateTime Expires { get; set; }
        public bool Used { get; set; }
        public DateTime? VerifiedUntil { get; set; }
    }

    public sealed class StoredFile
    {
        public string ContentType { get; set; }
        public byte[] Bytes { get; set; }
    }

    public sealed class ServerState
    {
        public static readonly string[] CourseNames = { "", "Sailing-1", "Sailing-2", "Sailing-3", "Sailing-4", "Sailing-5", "Sailing-6" };
        public static readonly string[] Modules = { "电子书", "情景剧", "真人秀", "口语动画", "球球乐园", "歌曲动画", "唱唱跳跳", "单词", "情景剧配音", "歌曲配音" };
        public const int UnitsPerCourse = 16;

        public object Sync { get; } = new object();
        public TimeSpan SmsLifetime { get; set; } = TimeSpan.FromMinutes(5);
        public List<Team> Teams { get; set; } = new List<Team>();
        public List<Teacher> Teachers { get; set; } = new List<Teacher>();
        public List<Student> Students { get; set; } = new List<Student>();
        public List<SchoolClass> Classes { get; set; } = new List<SchoolClass>();
        public List<AdminRequest> Requests { get; set; } = new List<AdminRequest>();
        public List<CommonMessage> Messages { get; set; } = new List<CommonMessage>();
        [JsonIgnore] public List<Card> Cards { get; } = new List<Card>();
        [JsonIgnore] public Dictionary<string, int> Sessions { get; } = new Dictionary<string, int>();
        [JsonIgnore] public Dictionary<string, SmsCode> Sms { get; } = new Dictionary<string, SmsCode>();
        [JsonIgnore] public Dictionary<int, List<Notification>> Pending { get; } = new Dictionary<int, List<Notification>>();
        [JsonIgnore] public Dictionary<string, StoredFile> Files { get; } = new Dictionary<string, StoredFile>();
        [JsonIgnore] public Dictionary<string, int> LaunchTokens { get; } = new Dictionary<string, int>();
        [JsonIgnore] public List<Dictionary<string, string>> Feedbacks { get; } = new List<Dictionary<string, string>>();
        [JsonIgnore] public List<Dictionary<string, string>> Exceptions { get; } = new List<Dictionary<string, string>>();

        public static ServerState Load(string path) => JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(path));

        public static string Md5(string text) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("x2")));

        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public string LastSmsCode(string phone)
        {
            lock (Sync)
                return Sms.TryGetValue(phone, out var s) ? s.Code : null;
        }

        public Card AddCard(string number, string password, int course = 0, string code = null)
        {
            var card = new Card { Number = number, Password = password, Course = course, Code = code ?? number };
            lock (Sync)
                Cards.Add(card);
            return card;
        }

        public Teacher FindTeacher(string phone)
        {
            lock (Sync)
                return Teachers.FirstOrDefault(t => t.Phone == phone);
        }

        public Teacher Teacher(int id) => Teachers.FirstOrDefault(t => t.Id == id);
        public Student FindStudent(string phone) => Students.FirstOrDefault(s => s.Phone == phone);
        public Student Student(int id) => Students.FirstOrDefault(s => s.Id == id);
        public SchoolClass Class(int id) => Classes.FirstOrDefault(c => c.Id == id);
        public Team Team(int? id) => Teams.FirstOrDefault(t => t.Id == id);
        public Team TeamOf(Teacher t) => Team(t?.TeamId);
        public bool IsDean(Teacher t) => TeamOf(t)?.DeanId == t.Id;
        public IEnumerable<SchoolClass> ClassesOf(int teacherId) => Classes.Where(c => c.TeacherId == teacherId).OrderBy(c => c.Id);
        public IEnumerable<Teacher> Members(Team team) => team == null ? Enumerable.Empty<Teacher>() : Teachers.Where(t => t.TeamId == team.Id).OrderBy(t => t.Id);
        public int ClassPoints(SchoolClass c) => c.Students.Sum(id => Student(id)?.Points ?? 0);

        public List<Notification> NotificationsOf(int teacherId)
        {
            lock (Sync)
                return Pending.TryGetValue(teacherId, out var list) ? list.ToList() : new List<Notification>();
        }

        public void Notify(int teacherId, string subType, string data)
        {
            lock (Sync)
            {
                if (!Pending.TryGetValue(teacherId, out var list))
                    Pending[teacherId] = list = new List<Notification>();
                list.Add(new Notification { SubType = subType, Data = data });
            }
        }

        public CommonMessage AddMessage(int toTeacherId, string title, string content, string from = "系统")
        {
            CommonMessage m;
            lock (Sync)
            {
                m = new CommonMessage { Id = Messages.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1, Title = title, Content = content, FromUser = from, ToUser = toTeacherId, SendTime = Now };
                Messages.Add(m);
            }
            Notify(toTeacherId, "CommonMessage", m.Id.ToString());
            return m;
        }

        public void SetActived(int teacherId, bool actived)
        {
            lock (Sync)
                Teacher(teacherId).Actived = actived;
            Notify(teacherId, actived ? "AccountActive" : "AccountStop", teacherId.ToString());
        }

        public int NextId<T>(IEnumerable<T> items, Func<T, int> id, int start) => Math.Max(start, items.Select(id).DefaultIfEmpty(0).Max() + 1);
    }
}

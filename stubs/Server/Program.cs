// placeholder, replaced by the server stand-in
public static class Program { public static void Main(string[] args) { } }

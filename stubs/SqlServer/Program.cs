namespace SqlServer { static class Program { static void Main(string[] args) { } } }

namespace ComSoft
{
    static class Program
    {
        [System.STAThread]
        static void Main(string[] args) { }
    }
}

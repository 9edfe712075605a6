namespace CardGame
{
    //The trainer's data: for each lesson id its Level, Title and FailImg, for each advice id its Text.
    //Read from Lessons.txt, where a line starting "id|" names the columns of the lines below it.
    public class Training
    {
        private readonly Dictionary<string, Dictionary<string, string>> items = new Dictionary<string, Dictionary<string, string>>();

        public Training()
        {
            using var reader = new StreamReader(typeof(Training).Assembly.GetManifestResourceStream("Lessons.txt"));
            string[] columns = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] f = line.Split('|');
                if (f[0] == "id")
                    columns = f;
                else if (line != "")
                {
                    //An id may be both a lesson and an advice.
                    if (!items.ContainsKey(f[0]))
                        items[f[0]] = new Dictionary<string, string>();
                    for (int i = 1; i < f.Length; i++)
                        items[f[0]][columns[i]] = f[i];
                }
            }
        }

        public string Get(string id, string column)
        {
            return items.TryGetValue(id, out var item) && item.TryGetValue(column, out string v) ? v : null;
        }

        public string GetImg(string id, string column)
        {
            return Get(id, column);
        }
    }
}

/*
 * Holds a list of per-level scores, which starts out empty.
 */
using System.Collections.Generic;

public class SaveData {
    public List<int> levelScore;

    public SaveData() {
        levelScore = new List<int>();
    }
}

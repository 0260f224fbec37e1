using NBT.Tags;

/// <summary>
/// A crew character shown beside a ship: rank, sex and which of the 12 faces (person 0..11). Characters hands them
/// out from its pool; a ship's save keeps its character under "ch".
/// </summary>
public class Character {
	/// <summary>
	/// The value indexes Characters' uniform sprites, so each uniform array needs an entry per rank.
	/// </summary>
	public enum RANK {
		INTERN, ENSIGN, LIEUTENANT, COMMANDER, CAPTAIN
	}

	private static readonly string[] rankStrings = { "Intern", "Ensign", "Lieutenant", "Commander", "Captain" };

	// One name per person, for each sex.
	private static readonly string[] femaleNames = {
		"Mara Venn", "Ilsa Korr", "Tova Reyes", "Nadia Holt", "Wren Castell", "Juno Pike",
		"Sela Marsh", "Orla Quinn", "Vesna Tal", "Kira Doyle", "Lena Brandt", "Ada Morrow"
	};
	private static readonly string[] maleNames = {
		"Tomas Hale", "Idris Kemp", "Bram Ortega", "Felix Arden", "Rowan Sykes", "Emil Varga",
		"Desmond Roe", "Caspar Lind", "Hugo Petrak", "Milo Strand", "Otto Fenn", "Silas Crane"
	};

	public RANK rank;
	public bool female;
	// The third constructor argument. Every caller passes false and the files do not show what it means; it is kept
	// and saved as given.
	public bool flag;
	public int person;
	// Set while Characters has handed this character out.
	public bool inUse;

	public Character(RANK rank, bool female, bool flag, int person) {
		this.rank = rank;
		this.female = female;
		this.flag = flag;
		this.person = person;
	}

	/// <summary>
	/// An empty character, filled by ReadData.
	/// </summary>
	public Character() {
	}

	public string GetRankString() {
		return rankStrings[(int)rank];
	}

	public string GetName() {
		return female ? femaleNames[person] : maleNames[person];
	}

	public void ReadData(Tag tag) {
		rank = (RANK)(int)tag["r"];
		female = ((byte)tag["f"]) != 0;
		flag = ((byte)tag["g"]) != 0;
		person = (int)tag["p"];
	}

	public TagCompound WriteData() {
		TagCompound tag = new TagCompound();
		tag.Add("r", new TagInt((int)rank));
		tag.Add("f", new TagByte(female ? (byte)1 : (byte)0));
		tag.Add("g", new TagByte(flag ? (byte)1 : (byte)0));
		tag.Add("p", new TagInt(person));
		return tag;
	}
}

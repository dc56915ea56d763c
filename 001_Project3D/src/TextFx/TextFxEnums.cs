/*
 * Enumerations for a text-animation system: what animates (letters, words, lines), how values
 * progress, how loops and finishes behave, which time base runs it and which text renderer is
 * targeted. Every member has an explicit number, so values stored as integers keep their meaning
 * if members are reordered.
 */
namespace TextFx
{
	public enum ACTION_TYPE
	{
		ANIM_SEQUENCE = 0,
		BREAK = 1,
	}

	public enum ANIMATION_DATA_TYPE
	{
		NONE = 0,
		ALL = 1,
		TEXT_CHANGED = 2,
		ANIMATE_ON = 3,
		ACTION_TYPE = 4,
		LETTER_ANCHOR = 5,
		EASE_TYPE = 6,
		COLOUR = 7,
		POSITION = 8,
		LOCAL_ROTATION = 9,
		GLOBAL_ROTATION = 10,
		LOCAL_SCALE = 11,
		GLOBAL_SCALE = 12,
		FORCE_SAME_START = 13,
		WHITE_SPACES_DELAYS = 14,
		DELAY = 15,
		DURATION = 16,
		AUDIO_EFFECTS = 17,
		PARTICLE_EFFECTS = 18,
		DELAY_EASED_RANDOM_SWITCH = 19,
		NUM_LOOP_ITERATIONS = 20,
	}

	public enum AnimatePerOptions
	{
		LETTER = 0,
		WORD = 1,
		LINE = 2,
	}

	public enum AnimationTime
	{
		GAME_TIME = 0,
		REAL_TIME = 1,
	}

	public enum ContinueType
	{
		None = 0,
		Instant = 1,
		EndOfLoop = 2,
	}

	/// <summary>
	/// The numbers don't follow the grouping: CUSTOM (7) lies between the letter options and the
	/// word and line options (8 to 13).
	/// </summary>
	public enum LETTERS_TO_ANIMATE
	{
		ALL_LETTERS = 0,
		FIRST_LETTER = 1,
		FIRST_LETTER_WORDS = 2,
		FIRST_LETTER_LINES = 3,
		LAST_LETTER = 4,
		LAST_LETTER_WORDS = 5,
		LAST_LETTER_LINES = 6,
		CUSTOM = 7,
		FIRST_WORD = 8,
		LAST_WORD = 9,
		NTH_WORD = 10,
		FIRST_LINE = 11,
		LAST_LINE = 12,
		NTH_LINE = 13,
	}

	public enum LETTER_ANIMATION_STATE
	{
		PLAYING = 0,
		STOPPED = 1,
		WAITING = 2,
		WAITING_INFINITE = 3,
		CONTINUING = 4,
		CONTINUING_FINISHED = 5,
	}

	public enum LOOP_TYPE
	{
		LOOP = 0,
		LOOP_REVERSE = 1,
	}

	public enum OBJ_POS
	{
		CENTER = 0,
		TOP_LEFT = 1,
		TOP_RIGHT = 2,
		BOTTOM_RIGHT = 3,
		BOTTOM_LEFT = 4,
	}

	public enum ON_FINISH_ACTION
	{
		NONE = 0,
		DISABLE_OBJECT = 1,
		DESTROY_OBJECT = 2,
		RESET_ANIMATION = 3,
	}

	public enum PARTICLE_EFFECT_TYPE
	{
		SHURIKEN = 0,
		LEGACY = 1,
	}

	public enum PLAY_ITEM_ASSIGNMENT
	{
		PER_LETTER = 0,
		CUSTOM = 1,
	}

	public enum PLAY_ITEM_EVENTS
	{
		ON_START = 0,
		ON_FINISH = 1,
	}

	public enum PROGRESSION_VALUE_STATE
	{
		UNIQUE = 0,
		REFERENCE = 1,
		OFFSET_FROM_REFERENCE = 2,
	}

	public enum TEXTFX_IMPLEMENTATION
	{
		/// <summary>
		/// ALL is -1, below NONE and the renderer values 1 to 5, so it can't be mistaken for any
		/// single implementation.
		/// </summary>
		ALL = -1,
		NONE = 0,
		UGUI = 1,
		NGUI = 2,
		NATIVE = 3,
		TMP = 4,
		TMP_UGUI = 5,
	}

	public enum TRANSFORM_SPACE
	{
		LOCAL = 0,
		WORLD = 1,
	}

	public enum TextDisplayAxis
	{
		HORIZONTAL = 0,
		VERTICAL = 1,
	}

	public enum ValueProgression
	{
		Constant = 0,
		Random = 1,
		Eased = 2,
		EasedCustom = 3,
	}
}

/*
 * Loads five game data tables from CSV text assets under Resources/Table into hashtables keyed by
 * each row's integer code. Initialize runs the five loaders through LoadTable. Each loader parses
 * its asset into rows with CsvParser and turns every row into one in-memory ScriptableObject
 * record. Cells are read by fixed column position, and an empty cell leaves that field at its
 * default. Other components read the public hashtables afterwards and must cast the stored objects
 * back to the record type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using Ideafixxxer.CsvParser;

/// <summary>
/// One row of the Stage_Boss table. LoadStage fills these fields from columns 1 to 14, in the order
/// they are declared here. The two array fields stay null when their cell is empty.
/// </summary>
public class BKStageTable : ScriptableObject
{
    public int _code;
    public float _time;
    public float _foeMinGenTime;
    public float _foeMaxGenTime;
    public float _foeMinVelocityScale;
    public float _foeMaxVelocityScale;
    public float _rushIntervalTime;
    public int _rushCount;
    public int[] _rushFoeCode;
    public int[] _extraFoeCode;
    public int _extraFoeCount;
    public string _backgoundPrefebName;
    public int _healthPack;
    public int _coinPack;
}

/// <summary>
/// One row of the Defender table, filled from columns 1 to 18. LoadDefender always gives _soundName
/// exactly three slots, and a slot stays null when its cell is empty.
/// </summary>
public class BKDefenderTable : ScriptableObject 
{
    public int _code;
    public int _nameTextCode;
    public int _descTextCode;
    public int _attackPower;
    public int _maxHealth;
    public float _attackRange;
    /// <summary>
    /// The value comes from an integer cell with an unchecked cast, so it can be a number that
    /// matches no named member.
    /// </summary>
    public BKDefender.BKDefenderAttackType _attackType;
    public float _projectileSpeed;
    public int _attackPerSecond;
    public int _coinPrice;
    public float _cashPrice;
    public string _modelPrefebName;
    public float _modelSizeScale;
    public string _weaponPrefebName;
    public string _resultImageName;

    public string[] _soundName;
}

public class BKFoeTable : ScriptableObject
{
    /// <summary>
    /// The Begin, End and Count members mark the range of valid patterns and are not patterns
    /// themselves. Sample_1 equals Begin (0), Sample_2 is 1 and equals End, and Count is End + 1 =
    /// 2.
    /// </summary>
    public enum BKFoeMovePattern : int
    {
        BKFoeMovePattern_None = -1,
        BKFoeMovePattern_Begin = 0,

        Sample_1 = BKFoeMovePattern_Begin,
        Sample_2,

        BKFoeMovePattern_End = Sample_2,
        BKFoeMovePattern_Count = BKFoeMovePattern_End + 1,
    }
    
    public int _code;
    public int _nameTextCode;
    public int _descTextCode;
    public int _attackPower;
    public int _maxHealth;
    public int _attackPerSecond;
    public float _firstAttackTime;
    public float _velocity;
    public int _defeatScore;
    public BKFoeMovePattern _movementPattern;
    public string _modelPrefebName;
    public float _modelSizeScale;
    public string[] _soundName;
}

/// <summary>
/// One row of the Item table, filled by LoadItem from columns 1 to 13.
/// </summary>
public class BKItemTable : ScriptableObject
{
    public int _code;
    public int _nameTextCode;
    public int _descTextCode;
    public int _userActivation;
    public float _slow;
    public int _bomb;
    public float _armor;
    public float _additionalAttackRange;
    public float _additionalHealthEffect;
    public float _durationTime;
    public int _coinPrice;
    public string _iconName;
    public string _useIconName;
}

/// <summary>
/// One row of the Text table. LoadText always gives _text five slots, filled from columns 2 to 6,
/// and a slot stays null when its cell is empty.
/// </summary>
public class BKTextTable : ScriptableObject
{
    public int _code;
    public string[] _text;    
}

/// <summary>
/// Owns the loaded data for the whole game. The tables are public and filled only through
/// Initialize.
/// </summary>
public class BKTable : MonoBehaviour
{   
    /// <summary>
    /// The key is the record's _code, boxed as an int. A lookup therefore needs an int key, and the
    /// value must be cast back to BKStageTable and the other record types.
    /// </summary>
    public Hashtable _stageTable = new Hashtable();
    public Hashtable _defenderTable = new Hashtable();
    public Hashtable _foeTable	= new Hashtable();
    public Hashtable _itemTable = new Hashtable();
    public Hashtable _textTable = new Hashtable();

    /// <summary>
    /// Call this once per instance. The hashtables are never cleared, so a second call adds the
    /// same codes again and Hashtable.Add throws.
    /// </summary>
    public bool Initialize()
    {
        return LoadTable();
    }

    /// <summary>
    /// The &amp;= operator does not short-circuit, so every loader runs even after an earlier one
    /// fails. The result is true only if all five loaders return true.
    /// </summary>
    private bool LoadTable()
    {
        bool result = true;
        result &= LoadStage();
        result &= LoadDefender();
        result &= LoadFoe();
        result &= LoadItem();
        result &= LoadText();

        return result;
    }

    /// <summary>
    /// Builds _stageTable from the asset Table/Stage_Boss. It returns false only when the asset is
    /// missing. A bad number or a duplicate code throws instead of returning false.
    /// </summary>
    private bool LoadStage()
    {
        string tableName = "Stage_Boss";
        TextAsset ts = Resources.Load("Table/" + tableName) as TextAsset;
        // A missing asset leaves this table empty and makes LoadTable report failure.
        if (ts == null) return false;    
        
        CsvParser cp = new CsvParser();        
        string[][] dataTable = cp.Parse(ts.text);
        // Every parsed row becomes one record, and each row must have at least 15 cells. Integer
        // cells go through Convert.ToInt32, which reads the current culture. A non-numeric cell
        // throws FormatException.
        for(int i=0; i<dataTable.GetLength(0); ++i)
        {
            BKStageTable bkst = ScriptableObject.CreateInstance<BKStageTable>();          

            // Column 0 is checked but its value is never stored.
            if(dataTable[i][0] != string.Empty){/*Version*/}
            // If the code cell is empty, _code stays 0, so a second row with an empty code would
            // collide with the first on Add.
            if(dataTable[i][1] != string.Empty){bkst._code = Convert.ToInt32(dataTable[i][1]);}
            // Decimals are written with a point, read the same on every locale.
            if(dataTable[i][2] != string.Empty){bkst._time = Convert.ToSingle(dataTable[i][2], CultureInfo.InvariantCulture);}
            if(dataTable[i][3] != string.Empty){bkst._foeMinGenTime = Convert.ToSingle(dataTable[i][3], CultureInfo.InvariantCulture);}
            if(dataTable[i][4] != string.Empty){bkst._foeMaxGenTime = Convert.ToSingle(dataTable[i][4], CultureInfo.InvariantCulture);}
            if(dataTable[i][5] != string.Empty){bkst._foeMinVelocityScale = Convert.ToSingle(dataTable[i][5], CultureInfo.InvariantCulture);}
            if(dataTable[i][6] != string.Empty){bkst._foeMaxVelocityScale = Convert.ToSingle(dataTable[i][6], CultureInfo.InvariantCulture);}
            if(dataTable[i][7] != string.Empty){bkst._rushIntervalTime = Convert.ToSingle(dataTable[i][7], CultureInfo.InvariantCulture);}
            if(dataTable[i][8] != string.Empty){bkst._rushCount = Convert.ToInt32(dataTable[i][8]);}
            if(dataTable[i][9] != string.Empty)
            {
                // A semicolon list such as "3;5;7" becomes {3, 5, 7}. Every piece must be a
                // number, so "3;;5" or a trailing semicolon makes Convert.ToInt32("") throw.
                string[] rushFoe = dataTable[i][9].Split(';');
                bkst._rushFoeCode = new int[rushFoe.GetLength(0)];
                for(int j=0; j<rushFoe.GetLength(0); ++j)
                {
                    bkst._rushFoeCode[j] = Convert.ToInt32(rushFoe[j]);
                }
            }

            // Same format as column 9. An empty cell leaves _extraFoeCode null rather than an
            // empty array.
            if(dataTable[i][10] != string.Empty)
            {
                string[] extraFoe = dataTable[i][10].Split(';');
                bkst._extraFoeCode = new int[extraFoe.GetLength(0)];
                for(int j=0; j<extraFoe.GetLength(0); ++j)
                {
                    bkst._extraFoeCode[j] = Convert.ToInt32(extraFoe[j]);
                }
            }

            if(dataTable[i][11] != string.Empty){bkst._extraFoeCount = Convert.ToInt32(dataTable[i][11]);}
            if(dataTable[i][12] != string.Empty){bkst._backgoundPrefebName = dataTable[i][12];}
            if(dataTable[i][13] != string.Empty){bkst._healthPack = Convert.ToInt32(dataTable[i][13]);}
            if(dataTable[i][14] != string.Empty){bkst._coinPack = Convert.ToInt32(dataTable[i][14]);}

            // A code already in the table makes Hashtable.Add throw ArgumentException. That ends
            // the load and keeps the rows added before it.
            _stageTable.Add(bkst._code, bkst);
        }

        // This is reached only after every row has parsed and been added.
        Debug.Log(tableName + " Table Loading Success.");
        return true;
    }
    
    /// <summary>
    /// Builds _defenderTable from Table/Defender. Each row needs at least 19 cells (0 to 18).
    /// </summary>
    private bool LoadDefender()
    {
        string tableName = "Defender";
        TextAsset ts = Resources.Load("Table/" + tableName) as TextAsset;
        if (ts == null) return false;    
        
        CsvParser cp = new CsvParser();        
        string[][] dataTable = cp.Parse(ts.text);
        for(int i=0; i<dataTable.GetLength(0); ++i)
        {
            BKDefenderTable bkdt = ScriptableObject.CreateInstance<BKDefenderTable>();          

            if(dataTable[i][0] != string.Empty){/*Version*/}
            if(dataTable[i][1] != string.Empty){bkdt._code = Convert.ToInt32(dataTable[i][1]);}
            if(dataTable[i][2] != string.Empty){bkdt._nameTextCode = Convert.ToInt32(dataTable[i][2]);}
            if(dataTable[i][3] != string.Empty){bkdt._descTextCode = Convert.ToInt32(dataTable[i][3]);}
            if(dataTable[i][4] != string.Empty){bkdt._attackPower = Convert.ToInt32(dataTable[i][4]);}
            if(dataTable[i][5] != string.Empty){bkdt._maxHealth = Convert.ToInt32(dataTable[i][5]);}
            if (dataTable[i][6] != string.Empty){ bkdt._attackRange = Convert.ToSingle(dataTable[i][6], CultureInfo.InvariantCulture); }
            // This is an unchecked integer cast to BKDefender.BKDefenderAttackType, so any number
            // in the cell is accepted.
            if(dataTable[i][7] != string.Empty){bkdt._attackType = (BKDefender.BKDefenderAttackType)Convert.ToInt32(dataTable[i][7]);}
            if(dataTable[i][8] != string.Empty){bkdt._projectileSpeed = Convert.ToSingle(dataTable[i][8], CultureInfo.InvariantCulture);}
            if(dataTable[i][9] != string.Empty){bkdt._attackPerSecond = Convert.ToInt32(dataTable[i][9]);}
            if(dataTable[i][10] != string.Empty){bkdt._coinPrice = Convert.ToInt32(dataTable[i][10]);}
            if(dataTable[i][11] != string.Empty){bkdt._cashPrice = Convert.ToSingle(dataTable[i][11], CultureInfo.InvariantCulture);}
            if(dataTable[i][12] != string.Empty){bkdt._modelPrefebName = dataTable[i][12];}
            if(dataTable[i][13] != string.Empty){bkdt._modelSizeScale = Convert.ToSingle(dataTable[i][13], CultureInfo.InvariantCulture);}
            if(dataTable[i][14] != string.Empty){bkdt._weaponPrefebName = dataTable[i][14];}
            if(dataTable[i][15] != string.Empty){bkdt._resultImageName = dataTable[i][15];}

            // The array is created for every row, even when all three sound cells are empty, so
            // _soundName is never null.
            bkdt._soundName = new string[3];
            if (dataTable[i][16] != string.Empty){ bkdt._soundName[0] = dataTable[i][16]; }
            if (dataTable[i][17] != string.Empty){ bkdt._soundName[1] = dataTable[i][17]; }
            if (dataTable[i][18] != string.Empty) { bkdt._soundName[2] = dataTable[i][18]; }


            _defenderTable.Add(bkdt._code, bkdt);
        }

        Debug.Log(tableName + " Table Loading Success.");
        return true;
    }

    /// <summary>
    /// Builds _foeTable from Table/Foe. Each row needs at least 16 cells (0 to 15).
    /// </summary>
    private bool LoadFoe()
    {
        string tableName = "Foe";
        TextAsset ts = Resources.Load("Table/" + tableName) as TextAsset;
        if (ts == null) return false;    
        
        CsvParser cp = new CsvParser();        
        string[][] dataTable = cp.Parse(ts.text);
        for(int i=0; i<dataTable.GetLength(0); ++i)
        {
            BKFoeTable bkft = ScriptableObject.CreateInstance<BKFoeTable>();

            if(dataTable[i][0] != string.Empty){ /*Version*/ }
            if(dataTable[i][1] != string.Empty){bkft._code = Convert.ToInt32(dataTable[i][1]);}
            if (dataTable[i][2] != string.Empty){ bkft._nameTextCode = Convert.ToInt32(dataTable[i][2]); }
            if (dataTable[i][3] != string.Empty){ bkft._descTextCode = Convert.ToInt32(dataTable[i][3]); }
            if(dataTable[i][4] != string.Empty){bkft._attackPower = Convert.ToInt32(dataTable[i][4]);}
            if(dataTable[i][5] != string.Empty){bkft._maxHealth = Convert.ToInt32(dataTable[i][5]);}
            if(dataTable[i][6] != string.Empty){bkft._attackPerSecond = Convert.ToInt32(dataTable[i][6]);}
            if(dataTable[i][7] != string.Empty){bkft._firstAttackTime = Convert.ToSingle(dataTable[i][7], CultureInfo.InvariantCulture);}
            if(dataTable[i][8] != string.Empty){bkft._velocity = Convert.ToSingle(dataTable[i][8], CultureInfo.InvariantCulture);}
            if(dataTable[i][9] != string.Empty){bkft._defeatScore = Convert.ToInt32(dataTable[i][9]);}
            // An unchecked cast. For example, a cell of 5 stores a pattern outside Begin..End, and
            // -1 stores BKFoeMovePattern_None.
            if(dataTable[i][10] != string.Empty){bkft._movementPattern = (BKFoeTable.BKFoeMovePattern)Convert.ToInt32(dataTable[i][10]);}
            if(dataTable[i][11] != string.Empty){bkft._modelPrefebName = dataTable[i][11];}
            // Reads the same invariant, point-decimal form as the other float cells.
            if(dataTable[i][12] != string.Empty){bkft._modelSizeScale = Convert.ToSingle(dataTable[i][12], CultureInfo.InvariantCulture);}

            // Three slots are filled from columns 13 to 15, and any slot whose cell is empty stays
            // null.
            bkft._soundName = new string[3];
            if (dataTable[i][13] != string.Empty){ bkft._soundName[0] = dataTable[i][13]; }
            if (dataTable[i][14] != string.Empty){ bkft._soundName[1] = dataTable[i][14]; }
            if (dataTable[i][15] != string.Empty) { bkft._soundName[2] = dataTable[i][15]; }

            _foeTable.Add(bkft._code, bkft);
        }

        Debug.Log(tableName + " Table Loading Success.");
        return true;
    }

    /// <summary>
    /// Builds _itemTable from Table/Item. Each row needs at least 14 cells (0 to 13).
    /// </summary>
    private bool LoadItem()
    {
        string tableName = "Item";
        TextAsset ts = Resources.Load("Table/" + tableName) as TextAsset;
        if (ts == null) return false;    
        
        CsvParser cp = new CsvParser();        
        string[][] dataTable = cp.Parse(ts.text);
        for(int i=0; i<dataTable.GetLength(0); ++i)
        {
            BKItemTable bkit = ScriptableObject.CreateInstance<BKItemTable>();

            if(dataTable[i][0] != string.Empty){ /*Version*/ }
            if(dataTable[i][1] != string.Empty){bkit._code = Convert.ToInt32(dataTable[i][1]);}
            if(dataTable[i][2] != string.Empty){bkit._nameTextCode = Convert.ToInt32(dataTable[i][2]);}
            if(dataTable[i][3] != string.Empty){bkit._descTextCode = Convert.ToInt32(dataTable[i][3]);}
            // This stays an int. The loader does not treat it as a flag and does not limit its
            // range.
            if(dataTable[i][4] != string.Empty){bkit._userActivation = Convert.ToInt32(dataTable[i][4]);}
            if(dataTable[i][5] != string.Empty){bkit._slow = Convert.ToSingle(dataTable[i][5], CultureInfo.InvariantCulture);}
            if(dataTable[i][6] != string.Empty){bkit._bomb = Convert.ToInt32(dataTable[i][6]);}
            if(dataTable[i][7] != string.Empty){bkit._armor = Convert.ToSingle(dataTable[i][7], CultureInfo.InvariantCulture);}
            if (dataTable[i][8] != string.Empty){ bkit._additionalAttackRange = Convert.ToSingle(dataTable[i][8], CultureInfo.InvariantCulture); }
            if (dataTable[i][9] != string.Empty){ bkit._additionalHealthEffect = Convert.ToSingle(dataTable[i][9], CultureInfo.InvariantCulture); }
            if(dataTable[i][10] != string.Empty){bkit._durationTime = Convert.ToSingle(dataTable[i][10], CultureInfo.InvariantCulture);}
            if (dataTable[i][11] != string.Empty){ bkit._coinPrice = Convert.ToInt32(dataTable[i][11]); }
            if(dataTable[i][12] != string.Empty){bkit._iconName = dataTable[i][12];}
            if(dataTable[i][13] != string.Empty){bkit._useIconName = dataTable[i][13];}

            _itemTable.Add(bkit._code, bkit);
        }

        Debug.Log(tableName + " Table Loading Success.");
        return true;
    }

    /// <summary>
    /// Builds _textTable from Table/Text. Each row needs at least 7 cells (0 to 6).
    /// </summary>
    private bool LoadText()
    {
        string tableName = "Text";
        TextAsset ts = Resources.Load("Table/" + tableName) as TextAsset;
        if (ts == null) return false;    
        
        CsvParser cp = new CsvParser();        
        string[][] dataTable = cp.Parse(ts.text);
        for(int i=0; i<dataTable.GetLength(0); ++i)
        {
            BKTextTable bktt = ScriptableObject.CreateInstance<BKTextTable>();

            if(dataTable[i][0] != string.Empty){ /*Version*/ }
            if(dataTable[i][1] != string.Empty){bktt._code = Convert.ToInt32(dataTable[i][1]);}
            
            // Five slots are filled from columns 2 to 6 in order, so slot k holds column k + 2.
            // Any empty cell leaves its slot null.
            bktt._text = new string[5];
            if(dataTable[i][2] != string.Empty){bktt._text[0] = dataTable[i][2];}
            if(dataTable[i][3] != string.Empty){bktt._text[1] = dataTable[i][3];}
            if(dataTable[i][4] != string.Empty){bktt._text[2] = dataTable[i][4];}
            if(dataTable[i][5] != string.Empty){bktt._text[3] = dataTable[i][5];}
            if(dataTable[i][6] != string.Empty){bktt._text[4] = dataTable[i][6];}

            // Keyed by the text code. The _nameTextCode and _descTextCode fields of the other
            // records hold codes of this kind.
            _textTable.Add(bktt._code, bktt);
        }

        Debug.Log(tableName + " Table Loading Success.");
        return true;
    }
}

/// <summary>
/// Builds the one shared DanceTree catalogue on first access of danceTree: three albums of songs
/// with fixed prices, difficulty rates and unlock levels. After building, it numbers every album
/// and every song within its album by array position. A persisted "init" flag makes the first-run
/// grant happen once per install: all three albums and the first two songs of the first album
/// become Available, and every other status keeps its stored value. Calling Init again rebuilds the
/// objects but does not repeat the grant. GetAlbum and GetSong scan in order, compare IDs ignoring
/// case, and return the first match or null.
/// </summary>
public static class SongList
{
    static GameBooleanPreference InitPref = new GameBooleanPreference("init", false);
    static DanceTree _danceTree;
    public static DanceTree danceTree
    {
        get
        {
            if (_danceTree == null)
            {
                Init();
            }
            return _danceTree;
        }
    }

    public static void Init ()
    {
        _danceTree = new DanceTree()
        {
            CloudFile = new string[]
            {
                "http://songs.example/BeatTiles/unity20191/",
            },

            Albums = new DanceTree.Album[]
            {
                new DanceTree.Album ()
                {
                    AlbumAssetID = "Album1",
                    Name = "Amateur",
                    PurchasePrice = 5.99f,
                    Songs = new DanceTree.Song[]
                    {
                        new DanceTree.Song()
                        {
                            AssetID = "unity",
                            BuiltinAsset = true,
                            SongName = "Unity",
                            Author = "TheFatRat",
                            BPM = 105,
                            EasyRate = 1,
                            HardRate = 4,
                            CoinPrice = 0,
                            lvRequiredUnlock = 1,
                        },

                        new DanceTree.Song()
                        {
                            AssetID = "bassknight",  
                            BuiltinAsset = true,
                            SongName = "Bass Knight",
                            Author = "Boom Kitty",
                            BPM = 132,
                            EasyRate = 2,
                            HardRate = 6,
                            CoinPrice = 0,
                            lvRequiredUnlock = 1,
                        },

                        new DanceTree.Song()
                        {
                            AssetID = "worthatry",
                            BuiltinAsset = true,
                            SongName = "Worth A Try",
                            Author = "Leon Cassio",
                            BPM = 80,
                            EasyRate = 1,
                            HardRate = 3,
                            CoinPrice = 0,
                            lvRequiredUnlock = 1,
                        },
                    

                        new DanceTree.Song ()
                        {
                            AssetID = "memoryofsummer",
                            BuiltinAsset = true,
                            SongName = "Memory Of Summer",
                            Author = "KOMODOi",
                            BPM = 90,
                            EasyRate = 2,
                            HardRate = 6,
                            CoinPrice = 0,
                            lvRequiredUnlock = 2,                          
                        },

                        new DanceTree.Song()
                        {
                            AssetID = "chillsax",
                            BuiltinAsset = true,
                            SongName = "Chill S.A.X",
                            Author = "Esteban Orlando",
                            BPM = 124,
                            EasyRate = 1,
                            HardRate = 6,
                            CoinPrice = 0,
                            lvRequiredUnlock = 3,                            
                        },

                        new DanceTree.Song()
                        {
                            AssetID = "electricvibes",
                            BuiltinAsset = false,
                            SongName = "Electric Vibes",
                            Author = "HookSound",
                            BPM = 125,
                            EasyRate = 2,
                            HardRate = 7,
                            CoinPrice = 2500,
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "memories",
                            BuiltinAsset = false,
                            SongName = "Memories",
                            Author = "Jens East, Lotta Rasva",
                            BPM = 126,
                            EasyRate = 1,
                            HardRate = 6,
                            CoinPrice = 0,
                            lvRequiredUnlock = 4,                           
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "surge",
                            BuiltinAsset = false,
                            SongName = "Surge",
                            Author = "STRYV, Ivory",
                            BPM = 128,
                            EasyRate = 2,
                            HardRate = 7,
                            CoinPrice = 0,
                            lvRequiredUnlock = 5,
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "skystrike",
                            BuiltinAsset = false,
                            SongName = "Sky Strike",
                            Author = "Hinkik",
                            BPM = 128,
                            EasyRate = 2,
                            HardRate = 7,
                            CoinPrice = 3000,
                        },
                    },
                },



                new DanceTree.Album ()
                {
                    AlbumAssetID = "Album2",
                    Name = "Expert",
                    PurchasePrice = 5.99f,
                    CoinPrice = 50000,
                    ScorePrice = 10000,
                    Songs = new DanceTree.Song[]
                    {
                        new DanceTree.Song ()
                        {
                            AssetID = "moveon",
                            BuiltinAsset = false,
                            SongName = "Move On",
                            Author = "Francios F",
                            BPM = 126,
                            EasyRate = 2,
                            HardRate = 5,
                            CoinPrice = 0,
                            lvRequiredUnlock = 7,
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "amber",
                            BuiltinAsset = false,
                            SongName = "Amber",
                            Author = "The Loyalist",
                            BPM = 160,
                            EasyRate = 2,
                            HardRate = 7,
                            CoinPrice = 10000,
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "infinitecosmos",
                            BuiltinAsset = false,
                            SongName = "Infinite Cosmos",
                            Author = "Digital Math",
                            BPM = 128,
                            EasyRate = 2,
                            HardRate = 7,
                            CoinPrice = 0,
                            lvRequiredUnlock = 8,
                        },
                        
                        new DanceTree.Song ()
                        {
                            AssetID = "heycomeon",
                            BuiltinAsset = false,
                            SongName = "Hey Come On",
                            Author = "Kevin Santiago",
                            BPM = 125,
                            EasyRate = 2,
                            HardRate = 7,
                            CoinPrice = 7500,
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "hopup",
                            BuiltinAsset = false,
                            SongName = "Hop Up",
                            Author = "Digital Math",
                            BPM = 110,
                            EasyRate = 3,
                            HardRate = 8,
                            CoinPrice = 0,
                            lvRequiredUnlock = 10,
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "kombat",
                            BuiltinAsset = false,
                            SongName = "Kombat",
                            Author = "Rush Konsept",
                            BPM = 128,
                            EasyRate = 3,
                            HardRate = 8,
                            CoinPrice = 0,
                            lvRequiredUnlock = 11,
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "echo",
                            BuiltinAsset = false,
                            SongName = "Echo",
                            Author = "Broken Elegance",
                            BPM = 140,
                            EasyRate = 3,
                            HardRate = 7,
                            CoinPrice = 0,
                            lvRequiredUnlock = 13,
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "funkyouup",
                            BuiltinAsset = false,
                            SongName = "Funk You Up",
                            Author = "Lev Arko",
                            BPM = 128,
                            EasyRate = 3,
                            HardRate = 6,
                            CoinPrice = 0,
                            lvRequiredUnlock = 15,
                        },
                    },
                },


                new DanceTree.Album ()
                {
                    AlbumAssetID = "Album3",
                    Name = "Master",
                    PurchasePrice = 5.99f,
                    CoinPrice = 50000,
                    ScorePrice = 10000,
                    Songs = new DanceTree.Song[]
                    {
                        new DanceTree.Song ()
                        {
                            AssetID = "zaphkiel",
                            BuiltinAsset = false,
                            SongName = "Zaphkiel",
                            Author = "Kolkian",
                            BPM = 128,
                            EasyRate = 3,
                            HardRate = 8,
                            CoinPrice = 0,
                            lvRequiredUnlock = 18,
                        },
                        
                        new DanceTree.Song ()
                        {
                            AssetID = "150",
                            BuiltinAsset = false,
                            SongName = "150 Supreme",
                            Author = "Levi",
                            BPM = 160,
                            EasyRate = 4,
                            HardRate = 9,
                            CoinPrice = 15000,
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "dragonstrike",
                            BuiltinAsset = false,
                            SongName = "Dragon Strike",
                            Author = "Wontolla",
                            BPM = 140,
                            EasyRate = 4,
                            HardRate = 9,
                            CoinPrice = 0,
                            lvRequiredUnlock = 20,
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "smash",
                            BuiltinAsset = false,
                            SongName = "Smash",
                            Author = "Astrostep",
                            BPM = 175,
                            EasyRate = 4,
                            HardRate = 10,
                            CoinPrice = 0,
                            lvRequiredUnlock = 22,
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "firewall",
                            BuiltinAsset = false,
                            SongName = "Fire Wall",
                            Author = "Boom Kitty",
                            BPM = 175,
                            EasyRate = 5,
                            HardRate = 10,
                            CoinPrice = 0,
                            lvRequiredUnlock = 25,
                        },

                        new DanceTree.Song ()
                        {
                            AssetID = "realms",
                            BuiltinAsset = false,
                            SongName = "Realms",
                            Author = "Hinkik & A Himitsu",
                            BPM = 174,
                            EasyRate = 6,
                            HardRate = 10,
                            CoinPrice = 25000,
                        },
                    },
                },
            }
        };

        for (int i = 0; i < _danceTree.Albums.Length; i++)
        {
            _danceTree.Albums[i].Index = i;
            for (int j = 0; j < _danceTree.Albums[i].Songs.Length; j++)
            {
                _danceTree.Albums[i].Songs[j].Index = j;
            }
        }

        if (!InitPref.value)
        {
            _danceTree.Albums[0].status = DanceTree.Album.AlbumStatus.Available; 
            _danceTree.Albums[1].status = DanceTree.Album.AlbumStatus.Available;
            _danceTree.Albums[2].status = DanceTree.Album.AlbumStatus.Available;
            _danceTree.Albums[0].Songs[0].status = DanceTree.Song.SongStatus.Available;
            _danceTree.Albums[0].Songs[1].status = DanceTree.Song.SongStatus.Available;
            InitPref.value = true;
        }
    }

    public static DanceTree.Album GetAlbum (string assetID)
    {
        foreach (DanceTree.Album album in danceTree.Albums)
        {
            if (album.AlbumAssetID.Equals(assetID, System.StringComparison.OrdinalIgnoreCase))
            {
                return album;
            }
        }
        return null;
    }

    public static DanceTree.Song GetSong (string assetID)
    {
        foreach (DanceTree.Album album in danceTree.Albums)
            foreach (DanceTree.Song song in album.Songs)
        {
            if (song.AssetID.Equals(assetID, System.StringComparison.OrdinalIgnoreCase))
            {
                return song;
            }
        }
        return null;
    }
}

using UnityEngine;
using UReact;
using System.Linq;
public class GameLauncher : View
{
	public Label FPSLabel;

	protected override void Start ()
	{
		base.Start ();
		FPSLabel.gameObject.AddComponent<TestFPS>().Label = FPSLabel.gameObject;
	}

	/// <summary>
	/// Seeds first-run save data. Each repository is filled only while it is empty, so later
	/// launches keep saved progress.
	/// </summary>
	public override void Initialize ()
	{
		base.Initialize();
		if(ActiveStore.ASModel<LevelModel>.Repository.Count() == 0)
		{
			// The tutorial (0) and levels 1..LevelMAX: the level screen reads up to LevelMAX.
			for(int i = 0; i <= GameContext.LevelMAX;i++)
			{
				LevelModel l = new LevelModel();
				l.Save();
			}
		}
		if(ActiveStore.ASModel<CubeModel>.Repository.Count() == 0)
		{
			// Cube models are seeded for 40 cubes, and CubeInfo must list at least 40 entries.
			for(int i = 0; i < 40; i++)
			{
				CubeModel c = new CubeModel();
                c.ID = StaticStore<CubeInfo>.Load().Infos[i].id;
				c.Save();
				// Only the first cube starts owned. Bought is set after Save; the next cube's Save
				// writes the whole repository, so it is kept.
				if(i == 0)
				{
					c.Bought = true;
				}else
				{
					c.Bought = false;
				}
			}
		}
		if(ActiveStore.ASModel<AchModel>.Repository.Count() == 0)
		{
			for(int i = 0 ; i < StaticStore<AchInfo>.Load().Infos.Count;i++)
			{
				AchModel a = new AchModel();
				a.ID = StaticStore<AchInfo>.Load().Infos[i].id;
				a.Completed = false;
				a.Save();
			}
		}
    }
	
	public void Play()
	{
		
	}
}

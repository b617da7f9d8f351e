/*
 * Serializable integer transform data, with a factor that defaults to 100 and scales that default
 * to 10000.
 */
using UnityEngine;
using System;

[Serializable]
public class EnvMoveData{
	public int posx;//实际为输入百分比 
	public int posy;
	public int posz;
    [SerializeField]public int factor=100;//系数
    public int rotx;
    public int roty;
    public int rotz;
    public int scalex = 10000;//以万为单位 
    public int scaley = 10000;
    public int scalez = 10000;
}

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Plain data holder for one animation keypoint. The constructor copies every argument as given,
/// with no range checks, so the direction fields are not forced to -1 or 1.
/// </summary>
public class Keypoint
{
    //Дополнительное время до начала анимации
    public float deltaTime;
    //Процент от основного размера вывески
	public float scale;
    //Прозрачность
	public float alpha;
    //Координаты точки
	public Vector3 pos;
    //Направление перемещении. -1 или 1
	public int isDeltaDistanceX;
    //Направление перемещения. -1 или 1
	public int isDeltaDistanceY;
    //Нужно перемещать вывеску или нет
	public bool isFixed;
    //Неопределенный параметр
	public int order;
    //Угол поворота
	public float rotate;
    

	public Keypoint(float deltaTime, float scale, float alpha, Vector3 pos, int isDeltaDistanceX, int isDeltaDistanceY, bool isFixed, int order, float rotate)
	{
		this.deltaTime = deltaTime;
		this.scale = scale;
		this.alpha = alpha;
		this.pos = pos;
		this.isDeltaDistanceX = isDeltaDistanceX;
		this.isDeltaDistanceY = isDeltaDistanceY;
		this.isFixed = isFixed;
		this.order = order;
		this.rotate = rotate;
	}

	/// <summary>
	/// Used for logging. The output order follows the constructor's parameter order.
	/// </summary>
	public override string ToString()
	{
		return  "deltaTime: " + deltaTime +
				"; scale: " + scale  +
				"; alpha:" + alpha  +
				"; pos: " + pos.ToString() +
				"; isDeltaDistanceX: " + isDeltaDistanceX  +
				"; isDeltaDistanceY: " + isDeltaDistanceY +
				"; isFixed: " + isFixed  +
				"; order: " + order  +
				"; rotate: " + rotate;
	}
}

/*
 * Draws a line chart with Vectrosity inside a UI frame. A caller first runs one of the
 * setDefaultGraph overloads, which read the frame size, find the y range and store the axis
 * spacing, tick step and pixels-per-unit scale in shared fields. drawDefaultGraphFrame then draws
 * the axes, ticks and labels from those fields, and drawGraph maps each value to a point and
 * appends a continuous line. The long and int paths round the y range to a tidy step in
 * setMinMaxBaseValue, while the float paths split the raw range evenly. removeGraph destroys every
 * line in line_list and every label in textXGrid and textYGrid; Awake and OnDestroy both call it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Vectrosity;

/// <summary>
/// Data를 Vectrosity로 Graph화 시키는 클래스 입니다.
/// </summary>
public class GraphManager : MonoBehaviour {
    
    /// <summary>
    /// Length in pixels of each x tick, drawn upward from the axis by drawDefaultGraphFrame.
    /// </summary>
    private float xGridHeight = 6;          // x축 gird 높이
    /// <summary>
    /// Length in pixels of each y tick, drawn rightward from the axis by drawDefaultGraphFrame.
    /// </summary>
    private float yGridWidth = 6;           // y축 grid 넓이

    /// <summary>
    /// Holds the frame, tick and axis lines made by drawDefaultGraphFrame and the graph lines from
    /// drawGraph.
    /// </summary>
    private List<VectorLine> line_list;     
    /// <summary>
    /// Its rect size is read by every setDefaultGraph overload. All lines and labels are parented
    /// to it and anchored at its bottom-left corner, so point coordinates are pixels from that
    /// corner.
    /// </summary>
    public RectTransform _RectGraphFrame;   // Graph를 그릴 Frame
    /// <summary>
    /// Template cloned once for each axis label. It needs a Text component, because
    /// GetComponent&lt;Text&gt; is read from each clone.
    /// </summary>
    public GameObject _TextObject;          // Text Object

	/// <summary>
	/// When true, drawDefaultGraphFrame skips the x axis line, the x ticks and the x labels, so
	/// textXGrid is not rebuilt.
	/// </summary>
	public bool _HideXGridLine;			
	
    [HideInInspector]
    public Text[] textXGrid;                // x축 grid text
    [HideInInspector]
    public Text[] textYGrid;                // y축 grid text

    [HideInInspector]
    public string x_axis_text;              // x축 text
    [HideInInspector]
    public string y_axis_text;              // y축 text

    [HideInInspector]
    public int start_array_idx;             // 그래프 그릴 때 시작할 index
    [HideInInspector]
    public int lines;                       // grid를 중앙에 배치하기 위한 변수
    
    /// <summary>
    /// Read once in Awake; the 12-, 4- and 40-point x labels count back from these values.
    /// </summary>
    private int currentMonth;               // 현재 달
    private int currentYear;                // 현재 년도

    private float graph_frame_width;        // 차트 넓이
    private float graph_frame_height;       // 차트 뎊이

    private Color frame_color;              // 차트 색상
    /// <summary>
    /// Stroke width of the two axis lines, set to 4 in Awake; ticks are drawn with width 2.
    /// </summary>
    private float frame_width;              // 차트 넓이

    private Color line_color;               // 라인 색상
    /// <summary>
    /// Stroke width of each data line added by drawGraph.
    /// </summary>
    public float line_width;                // 라인 넓이

    private float x_grid_width;             // x 축 넓이
    /// <summary>
    /// Margin at each end of the x axis; the first tick and the first data point sit this far in
    /// from the frame edge.
    /// </summary>
    public float x_grid_gap;                // x 축 gap

    /// <summary>
    /// Number of x ticks and labels. The values 12, 4 and 40 each select a label format; other
    /// counts leave the labels as the template set them.
    /// </summary>
    private int x_grid_points_num;          // x 축 point 갯수
    
    /// <summary>
    /// Horizontal pixels between neighbouring ticks, and also between neighbouring data points.
    /// </summary>
    private float x_grid_offset;            // x 축 offset
    private long y_max_value;               // y값 max
    /// <summary>
    /// After setMinMaxBaseValue these hold the rounded axis bounds, not the raw data extremes.
    /// </summary>
    private long y_grid_max_value;          // y축 grid max
    private long y_grid_min_value;          // y축 grid min
    private float y_max_value_float; 
    private float y_grid_max_value_float;   // y축 grid float max
    private float y_grid_min_value_float;   // y축 grid min max

    /// <summary>
    /// Drawable vertical pixels: the frame height minus one gap when the axis starts at zero, or
    /// minus two gaps otherwise.
    /// </summary>
    private float y_grid_height;            // y축 grid height
    public float y_grid_gap;                // y축 grid gap

    private int y_grid_points_num;          // y축 grid points 수
    /// <summary>
    /// Vertical pixels between neighbouring y ticks.
    /// </summary>
    private float y_grid_offset;            // y축 grid offset
    /// <summary>
    /// Pixels per data unit; drawGraph multiplies it by (value - axis minimum) to get a point's
    /// height.
    /// </summary>
    private float value_offset;             // value제공
    /// <summary>
    /// Data units per y tick; label i shows the axis minimum plus i times this step.
    /// </summary>
    private float grid_value;               // grid value 제공

    private int graph_value_num;            // 그려질 그래프 point 수

    /// <summary>
    /// Set when both bounds are zero; only the bottom y label is then written, as "0".
    /// </summary>
    private bool is_non_data;               // data null인지 판단하는 변수
    /// <summary>
    /// Set when the bounds are equal and nonzero; only the bottom y label is then written.
    /// </summary>
    private bool is_one_data;               // data 갯수가 1개인지 판단하는 변수
    /// <summary>
    /// Set by the float overloads, cleared by the long and int ones.
    /// </summary>
    private bool is_float_type;             // float인지 판단하는 변수

    /// <summary>
    /// Runs removeGraph first so that nothing from an earlier use stays on screen, then reads the
    /// current period, clears the axis texts, sets the frame style and points Vectrosity at the
    /// main camera.
    /// </summary>
    void Awake()
    {
        removeGraph();

        // Without g.gl, the month and year stay 0 and the x labels count back from 0.
        if(g.gl != null)
        {
            // The remainder by 1000000 keeps the lowest six digits, and dividing by 10000 leaves
            // the two digits above the lowest four as the month; dividing the whole value by
            // 1000000 leaves the year.
            currentMonth = (int)(g.gl.CurrentTime%1000000 / 10000);
            currentYear = (int)(g.gl.CurrentTime / 1000000);
        }

        x_axis_text = string.Empty;
        y_axis_text = string.Empty;

        frame_color = Color.white;
        frame_width = 4.0f;

        InitVectorLineCamera();
    }

    private void InitVectorLineCamera()
    {
        VectorLine.SetCanvasCamera(Camera.main);
    }
    /// <summary>
    /// x, y축 grid갯수 지정(min, max)
    /// </summary>
    /// <param name="_x_grid_num"></param>
    /// <param name="_y_grid_num"></param>
    /// <param name="_min"></param>
    /// <param name="_max"></param>
    public void setDefaultGraphMinMaxValue(int _x_grid_num, int _y_grid_num, long _min, long _max)
    {
        // Uses the caller's bounds directly instead of scanning an array; everything else matches
        // the array overloads.
        is_float_type = false;
        x_grid_points_num = _x_grid_num;
        y_grid_points_num = _y_grid_num;		

        // The frame size is read on every call, so the frame must already be laid out.
        graph_frame_width = _RectGraphFrame.rect.width;
        graph_frame_height = _RectGraphFrame.rect.height;

        y_grid_min_value = _min;
        y_grid_max_value = _max;

        is_non_data = false;
        is_one_data = false;

        // Both zero marks an empty chart. Equal nonzero bounds, for example 5 and 5, mark a single
        // value and set is_one_data.
        if (y_grid_min_value == 0 && y_grid_max_value == 0)
        {
            is_non_data = true;
        }
        else if (y_grid_min_value != 0 && y_grid_min_value == y_grid_max_value)
        {
            is_one_data = true;
        }

        // Example: a width of 600, a gap of 30 and 12 points give a width of 540 and an offset of
        // 540/11, about 49.1. At least two x points are needed, because the divisor is the point
        // count minus one.
        x_grid_width = (graph_frame_width - x_grid_gap * 2);
        x_grid_offset = x_grid_width / (x_grid_points_num - 1);

        // Replaces these raw bounds with rounded ones and sets the y spacing and scale.
        setMinMaxBaseValue(y_grid_min_value, y_grid_max_value);
    }
    /// <summary>
    /// x, y축 grid값 지정(min, max)
    /// </summary>
    /// <param name="_x_grid_num"></param>
    /// <param name="_y_grid_num"></param>
    /// <param name="_values"></param>
    public void setDefaultGraphValue(int _x_grid_num, int _y_grid_num, long[] _values)
    {
        // Scans the array for its extremes, then classifies the data and computes spacing the same
        // way as the min/max overload.
        is_float_type = false;
        x_grid_points_num = _x_grid_num;
        y_grid_points_num = _y_grid_num;

        graph_frame_width = _RectGraphFrame.rect.width;
        graph_frame_height = _RectGraphFrame.rect.height;

        int len = _values.Length;

        // The minimum is seeded from the first element and the maximum from 0, so the range always
        // includes 0. For example, [-5, -2] spans -5 to 0. An empty array throws here.
        y_grid_min_value = _values[0];
        y_grid_max_value = 0;

        for (int i = 0; i < len; i++)
        {
            if (_values[i] < y_grid_min_value)
            {
                y_grid_min_value = _values[i];
            }
            else if (_values[i] > y_grid_max_value)
            {
                y_grid_max_value = _values[i];
            }
        }

        is_non_data = false;
        is_one_data = false;

        if (y_grid_min_value == 0 && y_grid_max_value == 0)
        {
            is_non_data = true;
        }
        else if (y_grid_min_value != 0 && y_grid_min_value == y_grid_max_value)
        {
            is_one_data = true;
        }

        x_grid_width = (graph_frame_width - x_grid_gap * 2);
        x_grid_offset = x_grid_width / (x_grid_points_num - 1);

        setMinMaxBaseValue(y_grid_min_value, y_grid_max_value);
    }

    /// <summary>
    /// Chooses a round tick step and a start so that y_grid_points_num steps from the start cover
    /// min..max, then derives the heights and the scale. Example with min 0, max 1000 and 5 points:
    /// the difference 1000 becomes (1000+4)/5 = 200, setCeil keeps 200, the unit is 100 and 200 is
    /// an exact 2×unit, so the step stays 200. The start is 0 and 0+200×5 is not below 1000, so the
    /// axis runs 0..1000 with a step of 200.
    /// </summary>
    public void setMinMaxBaseValue(long min, long max)
    {
        long _difference_value = max - min;
        Debug.Log("_difference_value : " + _difference_value);
        
        // Integer division, so a y_grid_points_num of 0 throws. It rounds up, so the steps cover
        // the range.
        _difference_value = (_difference_value + y_grid_points_num - 1) / y_grid_points_num;

        long _set_grid_value = 0;

        // The difference is negative only when max is below min; its magnitude is used so the step
        // stays positive.
        if (_difference_value < 0)
        {
            _set_grid_value = setCeil(_difference_value * -1);
        }
        else
        {
            _set_grid_value = setCeil(_difference_value);
        }

        Debug.Log("base _set_grid_value: " + _set_grid_value);

        //단위길이 구하기
        long unit = 1;
        while (_set_grid_value / (unit * 10) > 0) unit = unit * 10;

        // Rounds the step up to 1, 2, 5 or 10 times its power of ten. Example: 340 has unit 100, a
        // remainder of 40 and a quotient of 3, so it becomes 500. The exact value 300 also becomes
        // 500, and 600 becomes 1000. A zero step keeps unit 1, matches no case below 6 and becomes
        // 10.
        if (_set_grid_value % unit > 0)
        {
            if (_set_grid_value / unit == 0) _set_grid_value = unit;
            else if (_set_grid_value / unit == 1) _set_grid_value = unit * 2;
            else if (2 <= _set_grid_value / unit && _set_grid_value / unit < 5) _set_grid_value = unit * 5;
            else _set_grid_value = unit * 10;
        }
        else
        {
            if (_set_grid_value / unit == 1) _set_grid_value = unit;
            else if (_set_grid_value / unit == 2) _set_grid_value = unit * 2;
            else if (_set_grid_value / unit >= 3 && _set_grid_value / unit <= 5) _set_grid_value = unit * 5;
            else _set_grid_value = unit * 10;
        }

        // A negative min moves down to the next multiple of the step, one step further even when
        // it is exact: -400 with a step of 200 gives -600. A positive min within one step of zero
        // starts at 0; otherwise it is floored, so 250 with a step of 200 gives 200.
        long _start = min;

        if (min < 0)
        {
            _start = _start * -1;
            _start = -((_start / _set_grid_value + 1) * _set_grid_value);
        }
        else
        {
            if (_start - _set_grid_value <= 0)
            {
                _start = 0;
            }
            else
            {
                _start = (_start / _set_grid_value) * _set_grid_value;
            }
        }

        Debug.Log("_set_grid_value : " + _set_grid_value);

        // A start below the minimum can leave the top tick under the maximum: the range from the
        // start then takes the next step. Example: 250 to 1240 in 5 steps of 200 from 200 ends at
        // 1200, so it becomes 5 steps of 500 from 0.
        if (_start + _set_grid_value * y_grid_points_num < max)
        {
            setMinMaxBaseValue(_start, max);
            return;
        }

        y_grid_min_value = _start;

        Debug.Log("y_grid_min_value : " + y_grid_min_value);

        // A zero baseline sits on the axis itself; otherwise the lowest tick is raised by one gap,
        // which matches the tick placement in drawDefaultGraphFrame.
        if (y_grid_min_value == 0)
        {
            y_grid_height = (graph_frame_height - y_grid_gap);
        }
        else
        {
            y_grid_height = (graph_frame_height - y_grid_gap * 2);
        }
        grid_value = _set_grid_value;
        Debug.Log("grid_value : " + grid_value);

        // Example: a frame height of 450 and a gap of 50 with a zero start give a height of 400.
        // With 5 points each tick is 80 px apart, and with a step of 200 the scale is 0.4 px per
        // unit.
        y_grid_offset = y_grid_height / y_grid_points_num;
        // The axis top is recomputed from the start and step, so it can exceed the data maximum.
        y_grid_max_value = (y_grid_min_value + _set_grid_value * y_grid_points_num);

        Debug.Log("y_grid_max_value : " + y_grid_max_value);
        value_offset = y_grid_offset / grid_value;
    }

    /// <summary>
    /// Rounds up by magnitude: below 1000 to a multiple of 10, from 1000 to a multiple of 10000,
    /// and from 1000000000 to a multiple of 10000000000. Example: 7 gives 10, 999 gives 1000, and
    /// 1000 gives 10000.
    /// </summary>
    private long setCeil(long value)
    {
        if (value >= 1000000000)
        {
            value = ((value + 9999999999) / 10000000000) * 10000000000;
        }
        else if (value >= 1000)
        {
            value = ((value + 9999) / 10000) * 10000;
        }
        else
        {
            value = ((value + 9) / 10) * 10;
        }

        return value;
    }

    private long setFloor(long value)
    {
        if (value >= 1000000000000000000)
        {
            value = (value / 1000000000) * 1000000000;
        }
        else if (value >= 1000000000000000)
        {
            value = (value / 1000000) * 1000000;
        }
        else if (value >= 1000000000000)
        {
            value = (value / 1000000) * 1000000;
        }
        else if (value >= 1000000000)
        {
            value = (value / 1000000) * 1000000;
        }
        else if (value >= 1000000)
        {
            value = (value / 1000000) * 1000000;
        }
        else if (value >= 1000)
        {
            value = (value / 1000) * 1000;
        }
        else
        {
            value = (value / 10) * 10;
        }

        return value;
    }

    private void setGridValueAndMaxValue(long min, long max)
    {
        float grid_value_float = (float)(max - min) / (float)(y_grid_points_num - 1);
        long grid_value_long = System.Convert.ToInt64(Mathf.CeilToInt(grid_value_float));
        grid_value_long = setCeil(grid_value_long);

        grid_value = grid_value_long;
        grid_value = Mathf.Ceil(grid_value);
        Debug.Log("Grid value : " + grid_value_long);

        y_grid_max_value = min + grid_value_long * (y_grid_points_num - 1);
        Debug.Log("y_grid_max_value : " + y_grid_max_value);

        value_offset = y_grid_height / (y_grid_max_value - y_grid_min_value);        
    }

    public void setDefaultGraphValue(int _x_grid_num, int _y_grid_num, int[] _values)
    {
        // Same as the long[] overload; the int values are widened when stored in the long bounds.
        is_float_type = false;
        x_grid_points_num = _x_grid_num;
        y_grid_points_num = _y_grid_num;

        graph_frame_width = _RectGraphFrame.rect.width;
        graph_frame_height = _RectGraphFrame.rect.height;

        int len = _values.Length;

        y_grid_min_value = _values[0];
        y_grid_max_value = 0;

        for (int i = 0; i < len; i++)
        {
            if (_values[i] < y_grid_min_value)
            {
                y_grid_min_value = _values[i];
            }
            else if (_values[i] > y_grid_max_value)
            {
                y_grid_max_value = _values[i];
            }
        }

        is_non_data = false;
        is_one_data = false;

        if (y_grid_min_value == 0 && y_grid_max_value == 0)
        {
            is_non_data = true;
        }
        else if (y_grid_min_value != 0 && y_grid_min_value == y_grid_max_value)
        {
            is_one_data = true;
        }

        x_grid_width = (graph_frame_width - x_grid_gap * 2);
        x_grid_offset = x_grid_width / (x_grid_points_num - 1);

        setMinMaxBaseValue(y_grid_min_value, y_grid_max_value);
    }

    /// <summary>
    /// x, y축 grid 그리기
    /// </summary>
    public void drawDefaultGraphFrame()
    {
        // Frame lines come first, then x ticks, then y ticks. _group_start records where each group starts
        // in line_list, so indexes stay aligned.
        int _group_start = 0;
        // A new list replaces any earlier one, and lines held only by the old list are no longer
        // reached by removeGraph, so removeGraph should run before a redraw.
        line_list = new List<VectorLine>();
        List<Vector2> _vector2_list = new List<Vector2>();

        if (!_HideXGridLine)
        {
            _vector2_list.Add(Vector2.zero);
            _vector2_list.Add(new Vector2(graph_frame_width, 0));

            line_list.Add(new VectorLine("Frame Line X", _vector2_list, null, frame_width, LineType.Discrete));
        }

        _vector2_list.Add(Vector2.zero);
        _vector2_list.Add(new Vector2(0, graph_frame_height));

        line_list.Add(new VectorLine("Frame Line Y", _vector2_list, null, frame_width, LineType.Discrete));

        // Each frame line is coloured, drawn, then parented and anchored at the bottom-left so its
        // points read as pixels from that corner.
        for (int i = 0; i < line_list.Count; i++)
        {
            line_list[i].SetColor(frame_color);
            line_list[i].Draw();
            line_list[i].rectTransform.SetParent(_RectGraphFrame.transform);
            line_list[i].rectTransform.localScale = Vector2.one;
            line_list[i].rectTransform.anchorMin = Vector2.zero;
            line_list[i].rectTransform.anchorMax = Vector2.zero;
            line_list[i].rectTransform.anchoredPosition = Vector2.zero;
        }

        _group_start = line_list.Count;

        if (!_HideXGridLine)
        {
     
            // Only the 40-point layout reads this; it starts ten years before currentYear and
            // advances as quarters pass.
            int labelYear = currentYear - 10;
            textXGrid = new Text[x_grid_points_num];
            for (int i = 0; i < x_grid_points_num; i++)
            {
                _vector2_list.Clear();
                // Tick i sits at gap + offset × i. Its label is placed at the tick foot with a
                // top-centre pivot, so the text hangs below the axis.
                _vector2_list.Add(new Vector2(x_grid_gap + (x_grid_offset) * i, 0));
                _vector2_list.Add(new Vector2(x_grid_gap + (x_grid_offset) * i, xGridHeight));

                line_list.Add(new VectorLine("X Grid", _vector2_list, null, 2, LineType.Discrete));
                line_list[_group_start + i].SetColor(frame_color);
                line_list[_group_start + i].Draw();
                line_list[_group_start + i].rectTransform.SetParent(_RectGraphFrame.transform);
                line_list[_group_start + i].rectTransform.localScale = Vector2.one;
                line_list[_group_start + i].rectTransform.anchorMin = Vector2.zero;
                line_list[_group_start + i].rectTransform.anchorMax = Vector2.zero;
                line_list[_group_start + i].rectTransform.anchoredPosition = Vector2.zero;

                GameObject textObject = Instantiate(_TextObject);
                textObject.name = string.Format("x grid {0}", i);
                textObject.transform.SetParent(_RectGraphFrame.transform);
                textXGrid[i] = textObject.GetComponent<Text>();
                textXGrid[i].rectTransform.localScale = Vector2.one;
                textXGrid[i].rectTransform.anchorMin = Vector2.zero;
                textXGrid[i].rectTransform.anchorMax = Vector2.zero;
                textXGrid[i].rectTransform.pivot = new Vector2(0.5f, 1.0f);
                textXGrid[i].rectTransform.anchoredPosition = _vector2_list[0];
                textXGrid[i].alignment = TextAnchor.MiddleCenter;

                // Months count back so the last label is the current month. Example: currentMonth
                // 3 gives -8 at i = 0, shown as 4, and 3 at i = 11.
                if (x_grid_points_num == 12)
                {
                    int month = currentMonth - (11 - i);
                    if (month < 1)
                    {
                        textXGrid[i].text = (12+month).ToString();
                    }
                    else
                    {
                        textXGrid[i].text = month.ToString();
                    }
                }
                else if (x_grid_points_num == 4)
                {
                    // Example: currentMonth 5 has quarter index 1, so i = 0..3 give -3, -2, -1 and
                    // 0, shown as 2/4, 3/4, 4/4 and 1/4.
                    int quarter = ((currentMonth - 1) / 3) - 4 + i;
                    if (quarter < 0)
                    {
                        textXGrid[i].text = string.Format("{0}/{1}", 4 + quarter + 1, 4);
                    }
                    else
                    {
                        textXGrid[i].text = string.Format("{0}/{1}", quarter + 1, 4);
                    }
                }
                else if (x_grid_points_num == 40)
                {
                    // Forty points repeat the same four-quarter pattern through i % 4. Only the
                    // first point and each quarter-1 point get a two-digit year such as '07, and
                    // the year advances after every quarter-4 point.
                    int quarter = (((currentMonth - 1) / 3) - 4 + i%4);

                    if (quarter < 0)
                    {
                        if ( (i == 0) || (4 + quarter + 1) == 1 )
                        {
                            textXGrid[i].text = string.Format("'{0:d2}", (labelYear % 100));
                        }
                        else
                        {
                            textXGrid[i].text = string.Empty;
                        }
 
                        if( (4 + quarter + 1) == 4)
                        {
                            labelYear++;
                        }
                    }
                    else
                    {
                        if ((i == 0) || (quarter + 1) == 1)
                        {
                            textXGrid[i].text = string.Format("'{0:d2}", (labelYear % 100));
                        }
                        else
                        {
                            textXGrid[i].text = string.Empty;
                        }

                        if ((quarter + 1) == 4)
                        {
                            labelYear++;
                        }
                    }
                }
            }
        }

        // y_grid_points_num + 1 ticks are drawn, so both the bottom and the top of the range get a
        // tick and a label.
        _group_start = line_list.Count;
        textYGrid = new Text[y_grid_points_num + 1];
        for (int i = 0; i < y_grid_points_num + 1; i++)
        {
            _vector2_list.Clear();

            // The float path tests the float minimum and the integer path tests the long one.
            // Either way, a zero minimum puts the first tick on the frame bottom; otherwise it is
            // raised by y_grid_gap.
            if(is_float_type)
            {
                if (y_grid_min_value_float == 0)
                {
                    _vector2_list.Add(new Vector2(0, i * y_grid_offset));
                    _vector2_list.Add(new Vector2(yGridWidth, i * y_grid_offset));
                }
                else
                {
                    _vector2_list.Add(new Vector2(0, y_grid_gap + i * y_grid_offset));
                    _vector2_list.Add(new Vector2(yGridWidth, y_grid_gap + i * y_grid_offset));
                }
            }
            else
            {
                if (y_grid_min_value == 0)
                {
                    _vector2_list.Add(new Vector2(0, i * y_grid_offset));
                    _vector2_list.Add(new Vector2(yGridWidth, i * y_grid_offset));
                }
                else
                {
                    _vector2_list.Add(new Vector2(0, y_grid_gap + i * y_grid_offset));
                    _vector2_list.Add(new Vector2(yGridWidth, y_grid_gap + i * y_grid_offset));
                }
            }

            line_list.Add(new VectorLine("Y Grid", _vector2_list, null, 2, LineType.Discrete));
            line_list[_group_start + i].SetColor(frame_color);
            line_list[_group_start + i].Draw();
            line_list[_group_start + i].rectTransform.SetParent(_RectGraphFrame.transform);
            line_list[_group_start + i].rectTransform.localScale = Vector2.one;
            line_list[_group_start + i].rectTransform.anchorMin = Vector2.zero;
            line_list[_group_start + i].rectTransform.anchorMax = Vector2.zero;
            line_list[_group_start + i].rectTransform.anchoredPosition = Vector2.zero;

            GameObject textObject = Instantiate(_TextObject);
            textObject.name = string.Format("y grid {0}", i);
            textObject.transform.SetParent(_RectGraphFrame.transform);
            textYGrid[i] = textObject.GetComponent<Text>();
            textYGrid[i].rectTransform.localScale = Vector2.one;
            textYGrid[i].rectTransform.anchorMin = Vector2.zero;
            textYGrid[i].rectTransform.anchorMax = Vector2.zero;
            textYGrid[i].rectTransform.pivot = new Vector2(1, 0.5f);
            // The right-middle pivot and right alignment keep each label's right edge 10 px left
            // of its tick.
            textYGrid[i].rectTransform.anchoredPosition = _vector2_list[0] + Vector2.left * 10;
            textYGrid[i].alignment = TextAnchor.MiddleRight;

            if (is_non_data)
            {
                if (i == 0)
                {
                    textYGrid[i].text = "0";
                }
                else
                {
                    textYGrid[i].text = string.Empty;
                }
            }
            else if (is_one_data)
            {
                if (i == 0)
                {
                    if (is_float_type)
                    {
                        textYGrid[i].text = string.Format("{0:0.0}", (y_grid_min_value_float + (i * grid_value)));
                    }
                    else
                    {
                        // The formatter is chosen by the step size, not by each value, so all
                        // labels on one axis use the same formatter.
                        if (grid_value >= 1000)
                        {
                            textYGrid[i].text = string.Format("{0}", Currency.currencyLK((long)(y_grid_min_value + (i * grid_value))));
                        }
                        else
                        {
                            textYGrid[i].text = string.Format("{0}", Currency.currencyL((long)(y_grid_min_value + (i * grid_value))));
                        }
                    }
                }
                else
                {
                    textYGrid[i].text = string.Empty;
                }
            }
            else
            {
                // Example: a minimum of 0 and a step of 200 over 5 points give labels 0, 200, 400,
                // 600, 800 and 1000.
                if (is_float_type)
                {
                    textYGrid[i].text = string.Format("{0:0.0}", (y_grid_min_value_float + (i * grid_value)));
                }
                else
                {
                    if (grid_value >= 1000)
                    {
                        textYGrid[i].text = string.Format("{0}", Currency.currencyLK((long)(y_grid_min_value + (i * grid_value))));
                    }
                    else
                    {
                        textYGrid[i].text = string.Format("{0}", Currency.currencyL((long)(y_grid_min_value + (i * grid_value))));
                    }
                }
            }
        }
    }
    /// <summary>
    /// 데이터 길이만큼 그래프 선 그리기(long)
    /// </summary>
    /// <param name="_values"></param>
    /// <param name="_line_color"></param>
    public void drawGraph(long[] _values, Color _line_color)
    {
        // Reverses the input so the last element is plotted at the left and the first at the
        // right: [a, b, c] is drawn as c, b, a. This reads the spacing and scale set by a
        // setDefaultGraph overload and appends to the list created by drawDefaultGraphFrame, so
        // both must run first.
        int _len = _values.Length;
        long[] _reversed_values = new long[_len];

        for (int i = 0; i < _len; i++)
        {
            _reversed_values[(_len - 1) - i] =  _values[i]; 
        }

        // Point i is placed at gap + offset × i whatever the count, so more values than x points
        // run past the last tick.
        graph_value_num = _len;

        List<Vector2> _vector2_list = new List<Vector2>();

        for (int i = 0; i < graph_value_num; i++)
        {
            // Height is the scale times the distance from the axis minimum, plus one gap when the
            // axis does not start at zero. Example: value 600, minimum 0 and 0.4 px per unit give
            // 240 px.
            if (y_grid_min_value == 0)
            {
                if (_reversed_values[i] == 0)
                {
                    _vector2_list.Add(new Vector2(x_grid_gap + (x_grid_offset) * i, 0));
                }
                else
                {
                    _vector2_list.Add(new Vector2(x_grid_gap + (x_grid_offset) * i, (value_offset * (_reversed_values[i] - y_grid_min_value))));
                }
            }
            else
            {
                _vector2_list.Add(new Vector2(x_grid_gap + (x_grid_offset) * i, y_grid_gap + (value_offset * (_reversed_values[i] - y_grid_min_value))));
            }
        }

        // Kept in line_list, so removeGraph removes it with the frame.
        VectorLine _GraphLine = new VectorLine("graph point", _vector2_list, null, line_width, LineType.Continuous);
        _GraphLine.SetColor(_line_color);
        line_list.Add(_GraphLine);

        _GraphLine.rectTransform.SetParent(_RectGraphFrame.transform);
        _GraphLine.rectTransform.localScale = Vector2.one;
        _GraphLine.rectTransform.anchorMin = Vector2.zero;
        _GraphLine.rectTransform.anchorMax = Vector2.zero;
        _GraphLine.rectTransform.anchoredPosition = Vector2.zero;
        _GraphLine.Draw();
    }
    /// <summary>
    /// 데이터 길이만큼 그래프 선 그리기(Int)
    /// </summary>
    /// <param name="_values"></param>
    /// <param name="_line_color"></param>
    public void drawGraph(int[] _values, Color _line_color)
    {
        // Same as the long overload; the int values are widened to long before plotting.
        int _len = _values.Length;
        long[] _reversed_values = new long[_len];

        for (int i = 0; i < _len; i++)
        {
            _reversed_values[(_len - 1) - i] = _values[i];
        }

        graph_value_num = _len;
        List<Vector2> _vector2_list = new List<Vector2>();

        for (int i = 0; i < graph_value_num; i++)
        {
            if (y_grid_min_value == 0)
            {
                if (_reversed_values[i] == 0)
                {
                    _vector2_list.Add(new Vector2(x_grid_gap + (x_grid_offset) * i, 0));
                }
                else
                {
                    _vector2_list.Add(new Vector2(x_grid_gap + (x_grid_offset) * i, (value_offset * (_reversed_values[i] - y_grid_min_value))));
                }
            }
            else
            {
                _vector2_list.Add(new Vector2(x_grid_gap + (x_grid_offset) * i, y_grid_gap + (value_offset * (_reversed_values[i] - y_grid_min_value))));
            }
        }

        VectorLine _GraphLine = new VectorLine("graph point", _vector2_list, null, line_width, LineType.Continuous);
        _GraphLine.SetColor(_line_color);
        line_list.Add(_GraphLine);

        _GraphLine.rectTransform.SetParent(_RectGraphFrame.transform);
        _GraphLine.rectTransform.localScale = Vector2.one;
        _GraphLine.rectTransform.anchorMin = Vector2.zero;
        _GraphLine.rectTransform.anchorMax = Vector2.zero;
        _GraphLine.rectTransform.anchoredPosition = Vector2.zero;
        _GraphLine.Draw();
    }
    /// <summary>
    /// x, y축 grid갯수(min,max)
    /// </summary>
    /// <param name="_x_grid_num"></param>
    /// <param name="_y_grid_num"></param>
    /// <param name="_min"></param>
    /// <param name="_max"></param>
    public void setDefaultGraphMinMaxValue(int _x_grid_num, int _y_grid_num, float _min, float _max)
    {
        // No rounding happens here: the raw range is split evenly. Example: 1.5 to 3.5 with 4
        // points and a height of 400 gives a step of 0.5 and 200 px per unit. Equal bounds give a
        // zero range, so the scale becomes infinite.
        is_float_type = true;
        x_grid_points_num = _x_grid_num;
        y_grid_points_num = _y_grid_num;

        graph_frame_width = _RectGraphFrame.rect.width;
        graph_frame_height = _RectGraphFrame.rect.height;

        y_grid_min_value_float = _min;
        y_grid_max_value_float = _max;

        is_non_data = false;
        is_one_data = false;

        if (y_grid_min_value_float == 0 && y_grid_max_value_float == 0)
        {
            is_non_data = true;
        }
        else if (y_grid_min_value_float != 0 && y_grid_min_value_float == y_grid_max_value_float)
        {
            is_one_data = true;
        }

        x_grid_width = (graph_frame_width - x_grid_gap * 2);
        x_grid_offset = x_grid_width / (x_grid_points_num - 1);

        if (y_grid_min_value_float == 0)
        {
            y_grid_height = (graph_frame_height - y_grid_gap);
        }
        else
        {
            y_grid_height = (graph_frame_height - y_grid_gap * 2);
        }
        y_grid_offset = y_grid_height / y_grid_points_num;

        value_offset = y_grid_height / (y_grid_max_value_float - y_grid_min_value_float);
        grid_value = (y_grid_max_value_float - y_grid_min_value_float) / y_grid_points_num;
    }
    /// <summary>
    /// x, y축 grid값
    /// </summary>
    /// <param name="_x_grid_num"></param>
    /// <param name="_y_grid_num"></param>
    /// <param name="_values"></param>
    public void setDefaultGraphValue(int _x_grid_num, int _y_grid_num, float[] _values)
    {
        // The maximum is seeded from 0, as in the integer overloads, so the range always includes
        // 0.
        is_float_type = true;
        x_grid_points_num = _x_grid_num;
        y_grid_points_num = _y_grid_num;

        graph_frame_width = _RectGraphFrame.rect.width;
        graph_frame_height = _RectGraphFrame.rect.height;

        int len = _values.Length;

        y_grid_min_value_float = _values[0];
        y_grid_max_value_float = 0;

        for (int i = 0; i < len; i++)
        {
            if (_values[i] < y_grid_min_value_float)
            {
                y_grid_min_value_float = _values[i];
            }
            else if (_values[i] > y_grid_max_value_float)
            {
                y_grid_max_value_float = _values[i];
            }
        }

        is_non_data = false;
        is_one_data = false;

        if (y_grid_min_value_float == 0 && y_grid_max_value_float == 0)
        {
            is_non_data = true;
        }
        else if (y_grid_min_value_float != 0 && y_grid_min_value_float == y_grid_max_value_float)
        {
            is_one_data = true;
        }

        x_grid_width = (graph_frame_width - x_grid_gap * 2);
        x_grid_offset = x_grid_width / (x_grid_points_num - 1);

        if (y_grid_min_value_float == 0)
            y_grid_height = (graph_frame_height - y_grid_gap);
        else
            y_grid_height = (graph_frame_height - y_grid_gap * 2);
        y_grid_offset = y_grid_height / y_grid_points_num;

        value_offset = y_grid_height / (y_grid_max_value_float - y_grid_min_value_float);
        grid_value = (y_grid_max_value_float - y_grid_min_value_float) / y_grid_points_num;
    }
    /// <summary>
    /// 데이터 길이만큼 그래프 선 그리기(float)
    /// </summary>
    /// <param name="_values"></param>
    /// <param name="_line_color"></param>
    public void drawGraph(float[] _values, Color _line_color)
    {
        
        // Same reversal and placement as the integer overloads, but measured from the float
        // minimum.
        int _len = _values.Length;
        float[] _reversed_values = new float[_len];

        for (int i = 0; i < _len; i++)
        {
            _reversed_values[(_len - 1) - i] = _values[i];
        }
        graph_value_num = _len;

        List<Vector2> _vector2_list = new List<Vector2>();

        for (int i = 0; i < graph_value_num; i++)
        {
            if (y_grid_min_value_float == 0)
            {
                if (_reversed_values[i] == 0)
                {
                    _vector2_list.Add(new Vector2(x_grid_gap + (x_grid_offset) * i, 0));
                }
                else
                {
                    _vector2_list.Add(new Vector2(x_grid_gap + (x_grid_offset) * i, (value_offset * (_reversed_values[i] - y_grid_min_value_float))));
                }
            }
            else
            {
                _vector2_list.Add(new Vector2(x_grid_gap + (x_grid_offset) * i, y_grid_gap + (value_offset * (_reversed_values[i] - y_grid_min_value_float))));
            }

            Debug.Log("Line x/y: " + (x_grid_gap + (x_grid_offset) * i) + " / " + (y_grid_gap + (value_offset * (_reversed_values[i] - y_grid_min_value_float))));
        }

        VectorLine _GraphLine = new VectorLine("graph point", _vector2_list, null, line_width, LineType.Continuous);
        _GraphLine.SetColor(_line_color);
        line_list.Add(_GraphLine);
        _GraphLine.Draw();

        _GraphLine.rectTransform.SetParent(_RectGraphFrame.transform);
        _GraphLine.rectTransform.localScale = Vector2.one;
        _GraphLine.rectTransform.anchorMin = Vector2.zero;
        _GraphLine.rectTransform.anchorMax = Vector2.zero;
        _GraphLine.rectTransform.anchoredPosition = Vector2.zero;
    }

    private string getConversionValue(long value)
    {
        string _value;

        if (y_grid_max_value >= 1000000000000)
        {
            _value = Currency.currency((int)(value / 1000000000)) + "B";
        }
        else if (y_grid_max_value >= 1000000000)
        {
            _value = Currency.currency((int)(value / 1000000)) + "M";
        }
        else if (y_grid_max_value >= 1000000)
        {
            _value = Currency.currency((int)(value / 1000)) + "K";
        }
        else
        {
            _value = Currency.currency((int)value);
        }
        return _value;
    }
    public void OnDestroy()
    {
        // Removes the lines, labels and named canvas when this component is destroyed.
        removeGraph();
        Debug.Log("Remove Vector Canvas [Remove Line]");
        
    }
    /// <summary>
    /// 그래프 제거
    /// </summary>
    public void removeGraph()
    {
        // The lines and labels are parented to the graph frame, so they go with their objects.
        if (line_list != null)
        {
            // Destroys each line's GameObject, then empties the list so a later call finds no
            // lines to destroy.
            for (int i = 0; i < line_list.Count; i++)
                Destroy(line_list[i].rectTransform.gameObject);
            line_list.Clear();
        }
        if (textXGrid != null)
            for (int i = 0; i < textXGrid.Length; i++)
                Destroy(textXGrid[i].gameObject);
        if (textYGrid != null)
            for (int i = 0; i < textYGrid.Length; i++)
                Destroy(textYGrid[i].gameObject);

        // Any scene object named "VectorCanvas" is found by name and destroyed along with the
        // lines.
        GameObject _VectorCanvas = GameObject.Find("VectorCanvas");
        if (_VectorCanvas != null)
        {
            Destroy(_VectorCanvas);
        }
    }
}
